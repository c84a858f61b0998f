// Stand-in for the host platform: the operations a form or bill can run (the names the product uses).
namespace Kingdee.BOS.Core.DynamicForm
{
    public enum FormOperationEnum
    {
        Add, Audit, Create, Draft, Forbid, Push, Refresh, Save, SetBillStatus, Submit,
        BatchSave, BatchSubmit, Close, View, NEW, NewAudit, AUDIT_F, ContainsServiceType,
        BusinessFlowQuery, CancelFmOppTrace, TransferTo, Select, NoteFlowPush, CreateLinkDataSet, UnSubmit, SaveAndSubmit
    }
}

// Stand-in for the host platform: the operations a form or bill can run (the names the product uses).
namespace Kingdee.BOS.Core.DynamicForm
{
    public enum FormOperationEnum
    {
        Add, AUDIT, Audit, BatchSave, BatchSubmit, BusinessFlowQuery, CancelFmOppTrace, Close,
        ContainsServiceType, Create, CreateLinkDataSet, Draft, Forbid, NEW, NewAudit, NoteFlowPush,
        Push, Refresh, Save, SaveAndSubmit, Select, SetBillStatus, Submit, TransferTo, UnSubmit, View
    }
}

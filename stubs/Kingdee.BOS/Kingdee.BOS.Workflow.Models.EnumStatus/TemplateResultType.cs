// Stand-in for the host platform: whether a workflow template applies to a bill.
namespace Kingdee.BOS.Workflow.Models.EnumStatus
{
    public enum TemplateResultType
    {
        NoValid = 0,
        Valid = 1,
        UnFit = 2,
        Success = 3,
        DocNotMatch = 4,
        WorkflowStarted = 5
    }
}

// Stand-in for the host platform: helpers on an operation's result.
namespace Kingdee.BOS.Core.DynamicForm
{
    public static class OperationResultExt
    {
        /// <summary>Adds each validation error to the result's lines as a failed line (OperationResult.MergeValidateErrors).</summary>
        public static void MergeValidateErrors(IOperationResult result)
        {
            var r = result as OperationResult;
            if (r != null) r.MergeValidateErrors();
        }
    }
}

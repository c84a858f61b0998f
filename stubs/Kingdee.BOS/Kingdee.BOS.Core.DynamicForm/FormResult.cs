// Stand-in for the host platform: what a form shown by ShowForm hands back to its caller.
using System;

namespace Kingdee.BOS.Core.DynamicForm
{
    public class FormResult
    {
        public FormResult() { }

        public FormResult(object returnData)
        {
            ReturnData = returnData;
        }

        public object ReturnData { get; set; }
    }
}

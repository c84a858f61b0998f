// Stand-in for the host platform: what a form shown by ShowForm hands back to its caller.
using System;

namespace Kingdee.BOS.Core.DynamicForm
{
    public class FormResult
    {
        public object ReturnData { get; set; }
    }
}

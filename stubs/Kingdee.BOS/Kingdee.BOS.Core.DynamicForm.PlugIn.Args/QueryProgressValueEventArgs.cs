// Stand-in for the host platform: raised while a form's progress bar runs, to ask the plug-in for
// its progress (0-100) and the caption shown.
using System;

namespace Kingdee.BOS.Core.DynamicForm.PlugIn.Args
{
    public class QueryProgressValueEventArgs : EventArgs
    {
        public int Value { get; set; }
        public string Caption { get; set; }
    }
}

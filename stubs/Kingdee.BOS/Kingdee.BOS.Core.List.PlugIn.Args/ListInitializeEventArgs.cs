// Stand-in for the host platform: raised when a list form is initialised, with the parameters it was
// opened with.
using System;
using Kingdee.BOS.Core.DynamicForm;

namespace Kingdee.BOS.Core.List.PlugIn.Args
{
    public class ListInitializeEventArgs : EventArgs
    {
        public ListInitializeEventArgs(DynamicFormOpenParameter paramter)
        {
            Paramter = paramter;
        }

        public DynamicFormOpenParameter Paramter { get; private set; }
    }
}

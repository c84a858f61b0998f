// Stand-in for the host platform: raised first when an operation runs, so an operation plug-in sets
// the options of the operation service.
using System;

namespace Kingdee.BOS.Core.DynamicForm.PlugIn.Args
{
    public class OnPrepareOperationServiceEventArgs : EventArgs
    {
    }
}

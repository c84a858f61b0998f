// Stand-in for the host platform: an operation service preparing its options (before the fields and
// validators are asked for).
using System;

namespace Kingdee.BOS.Core.DynamicForm.PlugIn.Args
{
    public class OnPrepareOperationServiceEventArgs : EventArgs
    {
    }
}

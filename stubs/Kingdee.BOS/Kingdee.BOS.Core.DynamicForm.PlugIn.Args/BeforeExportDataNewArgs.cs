// Stand-in for the host platform: raised before exported rows are written out; obj holds them
// (a DataSet, a table per entity).
using System;

namespace Kingdee.BOS.Core.DynamicForm.PlugIn.Args
{
    public class BeforeExportDataNewArgs : CancelEventArgs
    {
        public BeforeExportDataNewArgs(object obj)
        {
            this.obj = obj;
        }

        public object obj { get; set; }
    }
}

// Stand-in for the host platform: raised when a list row is double clicked.
using System;
using System.Collections.Generic;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;

namespace Kingdee.BOS.Core.List.PlugIn.Args
{
    public class ListRowDoubleClickArgs : Kingdee.BOS.Core.DynamicForm.PlugIn.Args.CancelEventArgs
    {
        public ListRowDoubleClickArgs(int row)
        {
            Row = row;
        }

        public int Row { get; set; }
    }
}

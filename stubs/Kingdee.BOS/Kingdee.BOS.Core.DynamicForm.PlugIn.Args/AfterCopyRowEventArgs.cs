// Stand-in for the host platform: raised after an entry row is copied.
using System;
using System.Collections.Generic;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;

namespace Kingdee.BOS.Core.DynamicForm.PlugIn.Args
{
    public class AfterCopyRowEventArgs : EventArgs
    {
        public AfterCopyRowEventArgs(string entityKey, int row, int newRow)
        {
            EntityKey = entityKey;
            Row = row;
            NewRow = newRow;
        }

        public string EntityKey { get; set; }
        public int Row { get; set; }
        public int NewRow { get; set; }
    }
}

// Stand-in for the host platform: raised after an entry row is deleted.
using System;
using System.Collections.Generic;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;

namespace Kingdee.BOS.Core.DynamicForm.PlugIn.Args
{
    public class AfterDeleteRowEventArgs : EventArgs
    {
        public AfterDeleteRowEventArgs(string entityKey, int row)
        {
            EntityKey = entityKey;
            Row = row;
        }

        public string EntityKey { get; set; }
        public int Row { get; set; }
    }
}

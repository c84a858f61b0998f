// Stand-in for the host platform: raised when an entry row is clicked.
using System;
using System.Collections.Generic;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;

namespace Kingdee.BOS.Core.DynamicForm.PlugIn.Args
{
    public class EntityRowClickEventArgs : EventArgs
    {
        public EntityRowClickEventArgs(string key, int row)
        {
            Key = key;
            Row = row;
        }

        public string Key { get; set; }
        public int Row { get; set; }
        /// <summary>The key of the clicked column.</summary>
        public string ColKey { get; set; }
    }
}

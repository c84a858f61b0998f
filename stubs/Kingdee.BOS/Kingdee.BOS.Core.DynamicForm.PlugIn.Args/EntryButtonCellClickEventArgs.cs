// Stand-in for the host platform: raised when a button cell of an entry is clicked.
using System;
using System.Collections.Generic;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;

namespace Kingdee.BOS.Core.DynamicForm.PlugIn.Args
{
    public class EntryButtonCellClickEventArgs : CancelEventArgs
    {
        public EntryButtonCellClickEventArgs(string fieldKey, int row)
        {
            FieldKey = fieldKey;
            Row = row;
        }

        public string FieldKey { get; set; }
        public int Row { get; set; }
    }
}

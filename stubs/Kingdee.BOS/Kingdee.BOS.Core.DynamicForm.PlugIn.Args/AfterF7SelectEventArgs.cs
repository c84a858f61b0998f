// Stand-in for the host platform: raised after a lookup selection.
using System;
using System.Collections.Generic;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;

namespace Kingdee.BOS.Core.DynamicForm.PlugIn.Args
{
    public class AfterF7SelectEventArgs : CancelEventArgs
    {
        public AfterF7SelectEventArgs(string fieldKey, int row)
        {
            FieldKey = fieldKey;
            Row = row;
        }

        public string FieldKey { get; set; }
        public int Row { get; set; }
        /// <summary>The rows chosen in the lookup list.</summary>
        public Kingdee.BOS.Core.List.ListSelectedRowCollection SelectRows { get; set; } = new Kingdee.BOS.Core.List.ListSelectedRowCollection();
    }
}

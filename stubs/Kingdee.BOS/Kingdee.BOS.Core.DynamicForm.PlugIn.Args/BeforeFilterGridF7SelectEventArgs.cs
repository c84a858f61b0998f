// Stand-in for the host platform: raised before a lookup of a filter grid.
using System;
using System.Collections.Generic;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;

namespace Kingdee.BOS.Core.DynamicForm.PlugIn.Args
{
    public class BeforeFilterGridF7SelectEventArgs : CancelEventArgs
    {
        public BeforeFilterGridF7SelectEventArgs(string fieldKey, int row)
        {
            FieldKey = fieldKey;
            Row = row;
        }

        public string FieldKey { get; set; }
        public int Row { get; set; }
        public Kingdee.BOS.Core.CommonFilter.ListRegularFilterParameter ListFilterParameter { get; set; } = new Kingdee.BOS.Core.CommonFilter.ListRegularFilterParameter();
    }
}

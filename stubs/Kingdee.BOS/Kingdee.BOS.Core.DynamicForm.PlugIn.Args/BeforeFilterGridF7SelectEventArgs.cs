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
        /// <summary>The filter field's key (the same as FieldKey).</summary>
        public string Key { get { return FieldKey; } }
        public bool IsShowUsed { get; set; }
        public bool IsShowApproved { get; set; }
        /// <summary>The filter model whose field is looked up.</summary>
        public Kingdee.BOS.Model.CommonFilter.CommonFilterModel CommonFilterModel { get; set; }
        public int Row { get; set; }
        public Kingdee.BOS.Core.CommonFilter.ListRegularFilterParameter ListFilterParameter { get; set; } = new Kingdee.BOS.Core.CommonFilter.ListRegularFilterParameter();
    }
}

// Stand-in for the host platform: raised before a lookup is opened for a field.
using System;
using System.Collections.Generic;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;

namespace Kingdee.BOS.Core.DynamicForm.PlugIn.Args
{
    public class BeforeF7SelectEventArgs : CancelEventArgs
    {
        public BeforeF7SelectEventArgs(string fieldKey, int row)
        {
            FieldKey = fieldKey;
            Row = row;
        }

        public string FieldKey { get; set; }
        public int Row { get; set; }
        /// <summary>The base data field looked up.</summary>
        public Kingdee.BOS.Core.Metadata.FieldElement.BaseDataField BaseDataField { get; set; }
        /// <summary>Whether only audited base data is listed (the host's default).</summary>
        public bool IsShowApproved { get; set; } = true;
        public bool IsShowUsed { get; set; } = true;
        public Kingdee.BOS.Core.List.ListShowParameter DynamicFormShowParameter { get; set; } = new Kingdee.BOS.Core.List.ListShowParameter();
        public Kingdee.BOS.Core.CommonFilter.ListRegularFilterParameter ListFilterParameter { get; set; } = new Kingdee.BOS.Core.CommonFilter.ListRegularFilterParameter();
        /// <summary>Whether the lookup list may be served from the client's cache.</summary>
        public bool EnableUICache { get; set; } = true;
    }
}

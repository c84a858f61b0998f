// Stand-in for the host platform: raised before a base data field is set from a number.
using System;
using System.Collections.Generic;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;

namespace Kingdee.BOS.Core.DynamicForm.PlugIn.Args
{
    public class BeforeSetItemValueByNumberArgs : CancelEventArgs
    {
        public BeforeSetItemValueByNumberArgs(string baseDataFieldKey, string number, int row)
        {
            BaseDataFieldKey = baseDataFieldKey;
            Number = number;
            Row = row;
        }

        public string BaseDataFieldKey { get; set; }
        public string Number { get; set; }
        public int Row { get; set; }
        public Kingdee.BOS.Core.Metadata.FieldElement.BaseDataField BaseDataField { get; set; }
        public string Filter { get; set; }
        /// <summary>The query the number is looked up with (its organisation isolation).</summary>
        public Kingdee.BOS.Core.SqlBuilder.QueryBuilderParemeter QueryBuilderParemeter { get; } = new Kingdee.BOS.Core.SqlBuilder.QueryBuilderParemeter();
        /// <summary>Whether only audited base data is found (the host's default).</summary>
        public bool IsShowApproved { get; set; } = true;
        /// <summary>Whether only base data in use (not forbidden) is found (the host's default).</summary>
        public bool IsShowUsed { get; set; } = true;
    }
}

// Stand-in for the host platform: what a push (bill conversion) is asked: the rule and the source
// rows, and optionally the target bill type.
using System;
using System.Collections.Generic;
using Kingdee.BOS.Core.List;

namespace Kingdee.BOS.Core.Metadata.ConvertElement.ServiceArgs
{
    public class PushArgs : IConvertPushArgs
    {
        public PushArgs(ConvertRuleElement convertRule, ListSelectedRow[] selectedRows)
        {
            ConvertRule = convertRule;
            SelectedRows = selectedRows;
        }

        public ConvertRuleElement ConvertRule { get; private set; }
        public ListSelectedRow[] SelectedRows { get; private set; }
        public string TargetBillTypeId { get; set; }
        /// <summary>The organisation the target bills are made in.</summary>
        public long TargetOrgId { get; set; }
        /// <summary>Values handed to the conversion's plug-ins (their option's variables).</summary>
        public Dictionary<string, object> CustomParams { get; set; } = new Dictionary<string, object>();
    }
}

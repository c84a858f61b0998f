// Stand-in for the host platform: what a push (bill conversion) is asked: the rule and the source
// rows, and optionally the target bill type.
using System;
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
    }
}

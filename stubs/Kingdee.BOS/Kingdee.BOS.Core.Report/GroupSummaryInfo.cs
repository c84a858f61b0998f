// Stand-in for the host platform: the grouping of a report's group summary: the column grouped by
// and the column telling a row's group level (both empty when the user chose none).
using System;

namespace Kingdee.BOS.Core.Report
{
    [Serializable]
    public class GroupSummaryInfo
    {
        public string GroupingFieldName { get; set; }
        public string GroupLevelFieldName { get; set; }
    }
}

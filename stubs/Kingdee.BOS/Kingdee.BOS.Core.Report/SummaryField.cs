// Stand-in for the host platform: a report column to sum and how.
using System;
using Kingdee.BOS.Core.Enums;

namespace Kingdee.BOS.Core.Report
{
    [Serializable]
    public class SummaryField
    {
        public SummaryField(string key, BOSEnums.Enu_SummaryType summaryType)
        {
            Key = key;
            SummaryType = summaryType;
        }

        public string Key { get; set; }
        public BOSEnums.Enu_SummaryType SummaryType { get; set; }
    }
}

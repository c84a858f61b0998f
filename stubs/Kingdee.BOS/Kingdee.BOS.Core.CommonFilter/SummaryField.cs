// Stand-in for the host platform: a field the filter sums a report's rows by (a summary row).
using System;

namespace Kingdee.BOS.Core.CommonFilter
{
    [Serializable]
    public class SummaryField
    {
        public SummaryField(LocaleValue caption, string key)
        {
            Caption = caption;
            Key = key;
        }

        public LocaleValue Caption { get; set; }
        public string Key { get; set; }
    }
}

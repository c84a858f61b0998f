// Stand-in for the host platform: a field the filter sums a report's rows by (a summary row).
using System;

namespace Kingdee.BOS.Core.CommonFilter
{
    [Serializable]
    public class SummaryField
    {
        public string Key { get; set; }
    }
}

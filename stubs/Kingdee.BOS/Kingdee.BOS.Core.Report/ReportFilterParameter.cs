// Stand-in for the host platform: the filter a report is opened with: its text for the report service.
using System;

namespace Kingdee.BOS.Core.Report
{
    [Serializable]
    public class ReportFilterParameter
    {
        public string Filter { get; set; }
    }
}

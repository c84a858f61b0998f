// Stand-in for the host platform: a row chosen in a report, with the detail report it drills into.
using System;

namespace Kingdee.BOS.Core.Report
{
    [Serializable]
    public class ReportSelectedRow
    {
        public ReportSelectedRow()
        {
            DetailReportFormId = string.Empty;
        }

        public string DetailReportFormId { get; set; }
    }
}

// Stand-in for the host platform: the kinds of reports.
using System;

namespace Kingdee.BOS.Core.Report
{
    public enum ReportType
    {
        REPORT_NORMAL = 0,
        REPORTTYPE_NORMAL = 0,
        TREEREPORT = 1,
        MOVEREPORT = 2,
        REPORT_SIMPLE = 3
    }
}

// Stand-in for the host platform: the kinds of reports.
using System;

namespace Kingdee.BOS.Core.Report
{
    public enum ReportType
    {
        REPORT_NORMAL = 0,
        REPORTTYPE_NORMAL = 0,
        REPORT_LIST = 1,
        REPORTTYPE_LIST = 1,
        REPORT_MOVE = 2,
        REPORTTYPE_MOVE = 2,
        REPORTTYPE_SUMMARY = 3
    }
}

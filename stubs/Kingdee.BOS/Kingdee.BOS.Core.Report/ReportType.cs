// Stand-in for the host platform: the kinds of reports.
using System;

namespace Kingdee.BOS.Core.Report
{
    public enum ReportType
    {
        REPORT_NORMAL = 0,
        REPORTTYPE_NORMAL = 0,
        REP_NORMAL = 0,
        TREEREPORT = 1,
        REPORT_TREE = 1,
        MOVEREPORT = 2,
        REPORT_SIMPLE = 3,
        /// <summary>A paged report: GetList gives the pages, each page is built on its own.</summary>
        REPORTTYPE_MOVE = 2,
        REPORTTYPE_SUMMARY = 4,
        REPORT_LIST = 5,
        REPORTTYPE_LIST = 5,
        REPORT_MOVE = 2,
        REPORT_QUERY = 6
    }
}

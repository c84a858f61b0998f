// Stand-in for the host platform: the filter model of a SQL report.
using Kingdee.BOS.Model.CommonFilter;

namespace Kingdee.BOS.Model.ReportFilter
{
    public class SQLReportFilterModel : FilterModel
    {
    }
}

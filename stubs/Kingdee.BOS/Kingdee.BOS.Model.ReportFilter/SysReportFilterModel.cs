// Stand-in for the host platform: the filter model of a system (and tree, move) report.
using Kingdee.BOS.Model.CommonFilter;

namespace Kingdee.BOS.Model.ReportFilter
{
    public class SysReportFilterModel : FilterModel
    {
    }
}

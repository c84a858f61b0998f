// Stand-in for the host platform: the host's side of a report form: the values of its current row.
using System;

namespace Kingdee.BOS.Core.Report
{
    public interface ISysReportViewService
    {
        object GetCurrentRowValue(string fieldKey);
    }
}

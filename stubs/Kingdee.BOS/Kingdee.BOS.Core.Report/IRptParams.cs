// Stand-in for the host platform: what a report is asked for: the filter chosen and the report's
// own parameters.
using System;
using System.Collections.Generic;
using Kingdee.BOS.Core.CommonFilter;

namespace Kingdee.BOS.Core.Report
{
    public interface IRptParams
    {
        FilterParameter FilterParameter { get; set; }
        Dictionary<string, object> CustomParams { get; }
        FilterParameter GetParentReportFilter();
    }
}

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
        /// <summary>The row of the parent report the report was drilled from, by column.</summary>
        Dictionary<string, object> GetParentReportCurrentRow();
        /// <summary>The identity numbers of the first and last row of the page asked for.</summary>
        int StartRow { get; }
        int EndRow { get; }
    }
}

// Stand-in for the host platform: what a report is asked for: the filter chosen, the report's own
// parameters, and for a paged report the page shown; a report opened from another report's row
// also has that report's filter and row.
using System;
using System.Collections.Generic;
using Kingdee.BOS.Core.CommonFilter;

namespace Kingdee.BOS.Core.Report
{
    public interface IRptParams
    {
        FilterParameter FilterParameter { get; set; }
        Dictionary<string, object> CustomParams { get; }
        /// <summary>The filter asked for again (refresh) rather than first.</summary>
        bool IsRefresh { get; set; }
        /// <summary>The page of a paged report: the index of its row in the page list.</summary>
        int CurrentPosition { get; set; }
        /// <summary>The condition on the work table's rows that the summary row sums.</summary>
        string SumFilter { get; set; }
        FilterParameter GetParentReportFilter();
        /// <summary>The row of the parent report the report was drilled from, by column.</summary>
        Dictionary<string, object> GetParentReportCurrentRow();
        /// <summary>The identity numbers of the first and last row of the page asked for.</summary>
        int StartRow { get; }
        int EndRow { get; }
        /// <summary>Only the summary rows of the group summary asked for.</summary>
        bool IsOnlyQuerySumData { get; set; }
        /// <summary>The work tables of the base data the user may see, which the host made for the report.</summary>
        List<Kingdee.BOS.Core.Permission.Objects.BaseDataTempTable> BaseDataTempTable { get; }
        /// <summary>The filter form's fields the report shows.</summary>
        FilterFieldInfo FilterFieldInfo { get; }
    }
}

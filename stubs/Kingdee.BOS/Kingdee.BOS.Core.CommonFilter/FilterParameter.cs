// Stand-in for the host platform: the filter chosen on a report or list filter form.
using System;
using System.Collections.Generic;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Orm.DataEntity;

namespace Kingdee.BOS.Core.CommonFilter
{
    [Serializable]
    public class FilterParameter
    {
        public FilterParameter()
        {
            SortString = string.Empty;
            FilterString = string.Empty;
            GroupbyString = string.Empty;
            QuickFilterString = string.Empty;
            ColumnInfo = new List<ColumnField>();
            FilterRows = new List<FilterRow>();
            SchemeEntity = new FilterSchemeEntity();
            QuickFilter = new Dictionary<string, object>();
            SelectedGroupIds = new Dictionary<string, object>();
            SummaryRows = new List<SummaryField>();
        }

        public string SortString { get; set; }
        public string FilterString { get; set; }

        /// <summary>Adds a clause to the filter, joined by AND.</summary>
        public void AppendQueryFilter(string filter)
        {
            if (string.IsNullOrWhiteSpace(filter)) return;
            FilterString = string.IsNullOrWhiteSpace(FilterString) ? filter : "(" + FilterString + ") AND (" + filter + ")";
        }
        public string GroupbyString { get; set; }
        public string QuickFilterString { get; set; }
        public DynamicObject CustomFilter { get; set; }
        /// <summary>The columns chosen to show.</summary>
        public List<ColumnField> ColumnInfo { get; set; }
        /// <summary>The rows of the advanced filter.</summary>
        public List<FilterRow> FilterRows { get; set; }
        /// <summary>The saved filter scheme the filter came from.</summary>
        public FilterSchemeEntity SchemeEntity { get; set; }
        /// <summary>The list's bill status condition (SQL).</summary>
        public string StatusFilterString { get; set; }
        /// <summary>The quick filter's values, by field.</summary>
        public Dictionary<string, object> QuickFilter { get; set; }
        /// <summary>The groups chosen in the list's group tree (group id to the field it groups by).</summary>
        public Dictionary<string, object> SelectedGroupIds { get; set; }
        /// <summary>The fields a report's rows are summed by (its summary rows).</summary>
        public List<SummaryField> SummaryRows { get; set; }
        /// <summary>The group summary's subtotal rows, and its grand total row, hidden.</summary>
        public bool IsNoDspSubtotalRow { get; set; }
        public bool IsNoDspSumtotalRow { get; set; }
    }
}

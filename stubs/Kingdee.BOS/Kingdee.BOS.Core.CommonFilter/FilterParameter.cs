// Stand-in for the host platform: the filter chosen on a report or list filter form.
using System;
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
        }

        public string SortString { get; set; }
        public string FilterString { get; set; }
        public string GroupbyString { get; set; }
        public string QuickFilterString { get; set; }
        public DynamicObject CustomFilter { get; set; }
        /// <summary>The report columns chosen to be shown.</summary>
        public System.Collections.Generic.List<Kingdee.BOS.Core.List.ColumnField> ColumnInfo { get; set; } = new System.Collections.Generic.List<Kingdee.BOS.Core.List.ColumnField>();
    }
}

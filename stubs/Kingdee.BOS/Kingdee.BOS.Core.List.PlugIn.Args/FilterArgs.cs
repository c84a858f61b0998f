// Stand-in for the host platform: raised so a list plug-in adds to the list's filter.
using System;
using System.Collections.Generic;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.CommonFilter;

namespace Kingdee.BOS.Core.List.PlugIn.Args
{
    public class FilterArgs : EventArgs
    {
        public string FilterString { get; set; }
        public DynamicObject CustomFilter { get; set; }
        public string StatusFilterString { get; set; }
        public List<ColumnField> ColumnFields { get; set; } = new List<ColumnField>();

        /// <summary>Adds a clause to the list's filter, joined by AND.</summary>
        public void AppendQueryFilter(string filter)
        {
            if (string.IsNullOrWhiteSpace(filter)) return;
            FilterString = string.IsNullOrWhiteSpace(FilterString) ? filter : "(" + FilterString + ") AND (" + filter + ")";
        }

        /// <summary>Fields the list loads besides its columns.</summary>
        public List<string> AppendLoadFieldList { get; private set; } = new List<string>();

        public string OrderByString { get; set; }
        /// <summary>The list's order (the order string).</summary>
        public string SortString { get { return OrderByString; } set { OrderByString = value; } }
        /// <summary>The entities whose rows the list shows (the header, entries ticked in the filter).</summary>
        public List<Kingdee.BOS.Core.CommonFilter.FilterEntity> SelectedEntities { get; set; } = new List<Kingdee.BOS.Core.CommonFilter.FilterEntity>();

        /// <summary>Adds an order to the list's order, after the ones given before.</summary>
        public void AppendQueryOrderby(string orderBy)
        {
            if (string.IsNullOrWhiteSpace(orderBy)) return;
            OrderByString = string.IsNullOrWhiteSpace(OrderByString) ? orderBy : OrderByString + "," + orderBy;
        }
    }
}

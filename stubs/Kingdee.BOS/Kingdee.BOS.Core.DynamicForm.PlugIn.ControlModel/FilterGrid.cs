// Stand-in for the host platform: a filter grid control; keeps the fields, rows, compare types and
// logics a plug-in sets on it.
using System;
using System.Collections.Generic;
using Kingdee.BOS.Core.CommonFilter;

namespace Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel
{
    /// <summary>
    /// Keeps what a plug-in sets; a null list becomes empty, and only SetFilterRows records a count
    /// in CustomProperties.
    /// </summary>
    public class FilterGrid : Control
    {
        public FilterGrid(string key) : base(key)
        {
        }

        public List<FilterField> FilterFields { get; private set; } = new List<FilterField>();
        public List<FilterRow> FilterRows { get; private set; } = new List<FilterRow>();
        public object CompareTypes { get; private set; }
        public object LogicData { get; private set; }

        public void SetFilterFields(List<FilterField> fields)
        {
            FilterFields = fields ?? new List<FilterField>();
        }

        public void SetFilterRows(List<FilterRow> rows)
        {
            FilterRows = rows ?? new List<FilterRow>();
            CustomProperties["rows"] = FilterRows.Count;
        }

        public void SetCompareTypes(object compareTypes)
        {
            CompareTypes = compareTypes;
        }

        public void SetLogicData(object logics)
        {
            LogicData = logics;
        }
    }
}

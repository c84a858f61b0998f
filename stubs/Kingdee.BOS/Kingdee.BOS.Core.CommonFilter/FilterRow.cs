// Stand-in for the host platform: a row of a filter form's advanced filter: brackets, the field, how
// it compares, the value and the logic joining it to the next row (0 AND, 1 OR).
using System;

namespace Kingdee.BOS.Core.CommonFilter
{
    [Serializable]
    public class FilterRow
    {
        public int RowIndex { get; set; }
        public string LeftBracket { get; set; }
        public FilterField FilterField { get; set; }
        public CompareType CompareType { get; set; }
        public string Value { get; set; }
        public string RightBracket { get; set; }
        public int Logic { get; set; }
    }
}

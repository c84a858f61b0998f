// Stand-in for the host platform: a column of a list or report (the filter's column settings).
using System;

namespace Kingdee.BOS.Core.CommonFilter
{
    [Serializable]
    public class ColumnField
    {
        public string Key { get; set; }
        public int ColIndex { get; set; }
        public string FieldName { get; set; }
        public string Caption { get; set; }
        public bool Visible { get; set; } = true;
        /// <summary>For a column of one flex item (an auxiliary property or stock location part),
        /// the flex field it belongs to.</summary>
        public string FlexParentFieldKey { get; set; }
    }
}

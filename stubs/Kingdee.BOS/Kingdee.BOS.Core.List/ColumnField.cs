// Stand-in for the host platform: a column of a list.
using System;

namespace Kingdee.BOS.Core.List
{
    [Serializable]
    public class ColumnField
    {
        public string Key { get; set; }
        public int ColIndex { get; set; }
        public string FieldName { get; set; }
        public bool Visible { get; set; } = true;
    }
}

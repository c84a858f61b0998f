// Stand-in for the host platform: the filter description a filter object works on (its fields).
using System;
using System.Collections.Generic;

namespace Kingdee.BOS.Core.CommonFilter
{
    [Serializable]
    public class FilterMetaData
    {
        public List<FilterField> FieldList { get; set; } = new List<FilterField>();
    }
}

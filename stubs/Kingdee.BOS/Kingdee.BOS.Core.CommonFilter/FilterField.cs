// Stand-in for the host platform: a field a filter can compare: its key, its column and its type.
using System;

namespace Kingdee.BOS.Core.CommonFilter
{
    [Serializable]
    public class FilterField
    {
        public string Key { get; set; }
        public string FieldName { get; set; }
        public SqlStorageType FieldType { get; set; }
    }
}

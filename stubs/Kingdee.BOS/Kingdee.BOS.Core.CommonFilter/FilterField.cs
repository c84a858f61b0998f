// Stand-in for the host platform: a field a filter offers or compares: its key, caption, entity, column
// and type.
using System;

namespace Kingdee.BOS.Core.CommonFilter
{
    [Serializable]
    public class FilterField
    {
        public string Key { get; set; }
        public string FieldName { get; set; }
        public LocaleValue Caption { get; set; }
        public string EntityKey { get; set; }
        public LocaleValue EntityCaption { get; set; }
        public SqlStorageType FieldType { get; set; }
    }
}

// Stand-in for the host platform: a field a filter offers: its key, caption and entity.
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
    }
}

// Stand-in for the host platform: a field to read in a query.
using System;

namespace Kingdee.BOS.Core.Metadata
{
    [Serializable]
    public class SelectorItemInfo
    {
        public SelectorItemInfo(string key)
        {
            Key = key;
            PropertyName = key;
        }

        public string Key { get; set; }
        public string PropertyName { get; set; }

        public static System.Collections.Generic.List<SelectorItemInfo> CreateItems(params string[] keys)
        {
            var items = new System.Collections.Generic.List<SelectorItemInfo>();
            foreach (string key in keys) items.Add(new SelectorItemInfo(key));
            return items;
        }
    }
}

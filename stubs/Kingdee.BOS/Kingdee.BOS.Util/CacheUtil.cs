// Stand-in for the host platform: the shared cache, by area (data centre), region and key, kept in
// this process.
using System;
using System.Collections.Generic;

namespace Kingdee.BOS.Util
{
    public static class CacheUtil
    {
        private static readonly Dictionary<string, Tuple<object, DateTime>> items = new Dictionary<string, Tuple<object, DateTime>>();

        public static object GetCache(string areaKey, string region, string key)
        {
            lock (items)
            {
                Tuple<object, DateTime> item;
                if (!items.TryGetValue(areaKey + "|" + region + "|" + key, out item)) return null;
                return item.Item2 < DateTime.Now ? null : item.Item1;
            }
        }

        public static void ClearCache(string areaKey, string region, string key)
        {
            lock (items) items.Remove(areaKey + "|" + region + "|" + key);
        }

        /// <summary>Drops every item of a region.</summary>
        public static void ClearRegion(string areaKey, string region)
        {
            string prefix = areaKey + "|" + region + "|";
            lock (items)
            {
                foreach (string k in new List<string>(items.Keys)) if (k.StartsWith(prefix)) items.Remove(k);
            }
        }

        public static void SetCache(string areaKey, string region, string key, object value)
        {
            SetCache(areaKey, region, key, value, TimeSpan.MaxValue);
        }

        public static void SetCache(string areaKey, string region, string key, object value, TimeSpan expire)
        {
            DateTime until = expire == TimeSpan.MaxValue ? DateTime.MaxValue : DateTime.Now.Add(expire);
            lock (items) items[areaKey + "|" + region + "|" + key] = Tuple.Create(value, until);
        }
    }
}

// Stand-in for the host platform: cache managers by region and data centre, over the in-process
// shared cache (CacheUtil).
using Kingdee.BOS.Util;

namespace Kingdee.BOS.Cache
{
    public interface IKCacheManager
    {
        object Get(string key);
        void Put(string key, object value);
        /// <summary>Drops every item of the region.</summary>
        void ClearRegion();
    }

    public class KCacheManagerFactory
    {
        public static readonly KCacheManagerFactory Instance = new KCacheManagerFactory();

        public IKCacheManager GetCacheManager(string region, string areaKey)
        {
            return new CacheManager(areaKey, region);
        }

        private class CacheManager : IKCacheManager
        {
            private readonly string area;
            private readonly string region;

            public CacheManager(string area, string region)
            {
                this.area = area;
                this.region = region;
            }

            public object Get(string key)
            {
                return CacheUtil.GetCache(area, region, key);
            }

            public void Put(string key, object value)
            {
                CacheUtil.SetCache(area, region, key, value);
            }

            public void ClearRegion()
            {
                CacheUtil.ClearRegion(area, region);
            }
        }
    }
}

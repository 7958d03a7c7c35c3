/*
 * Hands out one shared PRIBENIXCacheManager per name: the first request for a name creates and
 * stores it, later requests get that same instance back, and the whole lookup runs under a lock on
 * the dictionary.
 */
using System.Collections.Generic;

namespace DalroNia.Caching
{
    /// <summary>
    /// 按名称获取缓存管理器
    /// </summary>
    public static class PRIBENIXCacheManagerFactory
    {
        private static readonly Dictionary<string, PRIBENIXCacheManager> managers = new Dictionary<string, PRIBENIXCacheManager>();

        public static PRIBENIXCacheManager GetCacheManager(string cacheManagerName)
        {
            lock (managers)
            {
                PRIBENIXCacheManager manager;
                if (!managers.TryGetValue(cacheManagerName, out manager))
                {
                    manager = new PRIBENIXCacheManager(cacheManagerName);
                    managers[cacheManagerName] = manager;
                }
                return manager;
            }
        }
    }
}

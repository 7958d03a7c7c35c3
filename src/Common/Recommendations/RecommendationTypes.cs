/*
 * Looks up recommendation categories, caching each found category under its own key. Callers can
 * bypass the cache and read from the database.
 */
using DalroNia.Caching;
using DalroNia.Configuration;

namespace DalroNia.Common
{
    /// <summary>
    /// 站点推荐的类别
    /// </summary>
    public static class RecommendationTypes
    {
        private static readonly PRIBENIXCacheManager CacheManager = PRIBENIXCacheManagerFactory.GetCacheManager(CacheManagerNames.Instance().Configuration());

        /// <summary>
        /// 获取推荐类别（不存在时为null）
        /// </summary>
        /// <param name="typeID">推荐类别ID</param>
        /// <param name="isRealTime">是否绕过缓存</param>
        public static RecommendationType GetRecommendationType(int typeID, bool isRealTime)
        {
            string key = "RecommendationType:" + typeID;
            // isRealTime skips only the cache read; a fresh result is still cached. A missing
            // category (null) is never cached, so repeated misses go to the database every time.
            RecommendationType type = isRealTime ? null : CacheManager.Get(key) as RecommendationType;
            if (type == null)
            {
                type = UserDataProvider.Instance().GetRecommendationType(typeID);
                if (type != null)
                    CacheManager.Add(key, type, PRIBENIXCacheManager.CachingExpirationType.SingleObject);
            }
            return type;
        }
    }
}

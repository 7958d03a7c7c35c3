/*
 * Cached lookup layer for clubs over ClubDataProvider, using the cache manager named for Club.
 * Single clubs are cached under keys by ID or by lowercased domain name, and query results under
 * the query's own CacheKey. Each lookup tries the cache first and, on a miss, reads from the
 * provider and stores the result.
 */
using DalroNia.Caching;
using DalroNia.Common;
using DalroNia.Configuration;

namespace DalroNia.Club
{
    /// <summary>
    /// 群组业务逻辑
    /// </summary>
    public static class Clubs
    {
        private static readonly PRIBENIXCacheManager CacheManager = PRIBENIXCacheManagerFactory.GetCacheManager(CacheManagerNames.Instance().Club());

        /// <summary>
        /// 根据群组ID获取群组，不存在时返回null
        /// </summary>
        /// <param name="isCacheable">是否使用缓存</param>
        public static Club GetClub(int clubID, bool isCacheable)
        {
            if (clubID <= 0)
                return null;

            string cacheKey = string.Format("Club::ClubID:{0}", clubID);
            // With isCacheable false the cache is neither read nor written, so the caller gets a
            // fresh database copy.
            Club club = isCacheable ? CacheManager.Get(cacheKey) as Club : null;
            if (club == null)
            {
                club = ClubDataProvider.Instance().GetClub(clubID);
                // A null result is not cached, so a missing club is looked up again on each call.
                if (club != null && isCacheable)
                    CacheManager.Add(cacheKey, club, PRIBENIXCacheManager.CachingExpirationType.SingleObject);
            }
            return club;
        }

        /// <summary>
        /// 根据群组域名获取群组，不存在时返回null
        /// </summary>
        /// <param name="isCacheable">是否使用缓存</param>
        public static Club GetClub(string domainName, bool isCacheable)
        {
            if (string.IsNullOrEmpty(domainName))
                return null;

            // Lowercasing makes 'MyClub' and 'myclub' share one entry; the provider still receives
            // the original casing.
            string cacheKey = string.Format("Club::DomainName:{0}", domainName.ToLowerInvariant());
            Club club = isCacheable ? CacheManager.Get(cacheKey) as Club : null;
            if (club == null)
            {
                club = ClubDataProvider.Instance().GetClub(domainName);
                if (club != null && isCacheable)
                    CacheManager.Add(cacheKey, club, PRIBENIXCacheManager.CachingExpirationType.SingleObject);
            }
            return club;
        }

        /// <summary>
        /// 查询群组
        /// </summary>
        public static PagingDataSet<Club> GetClubs(ClubQuery query)
        {
            PagingDataSet<Club> clubs = CacheManager.Get(query.CacheKey) as PagingDataSet<Club>;
            if (clubs == null)
            {
                clubs = ClubDataProvider.Instance().GetClubs(query);
                // Unlike GetClub there is no opt-out: every query result is read from and stored
                // in the cache.
                CacheManager.Add(query.CacheKey, clubs, PRIBENIXCacheManager.CachingExpirationType.UsualObjectCollection);
            }
            return clubs;
        }
    }
}

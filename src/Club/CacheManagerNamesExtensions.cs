using DalroNia.Caching;
using DalroNia.Configuration;

namespace DalroNia.Club
{
    /// <summary>
    /// extensions of <see cref="CacheManagerNames"/> for Club
    /// </summary>
    public static class CacheManagerNamesExtensions
    {
        /// <summary>
        /// gets the name of the <see cref="PRIBENIXCacheManager"/> for Club
        /// </summary>
        /// <param name="cacheManagerNames">The cache manager names.</param>
        /// <returns>the name of the <see cref="PRIBENIXCacheManager"/> for Club</returns>
        public static string Club(this CacheManagerNames cacheManagerNames)
        {
            // The argument is not used; every CacheManagerNames instance yields this fixed name,
            // which picks the cache manager used by ClubApplicationSettingss.
            return "Club";
        }
    }
}

/*
 * Extends CacheManagerNames with Blog, which always returns the cache manager name "Blog".
 */
using DalroNia.Configuration;


namespace DalroNia.Blog
{
    public static class CacheManagerNamesExtensions
    {
        public static string Blog(this CacheManagerNames cacheManagerNames) { return "Blog"; }
    }
}

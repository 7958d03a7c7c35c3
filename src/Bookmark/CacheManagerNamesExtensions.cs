/*
 * Adds a Bookmark cache manager name, the string "Bookmark", as an extension.
 */
using DalroNia.Configuration;

namespace DalroNia.Bookmark
{
    public static class CacheManagerNamesExtensions
    {
        public static string Bookmark(this CacheManagerNames cacheManagerNames) { return "Bookmark"; }
    }
}

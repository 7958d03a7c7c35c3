/*
 * Adds a News extension to CacheManagerNames that always returns the fixed cache manager name
 * "News".
 */
using DalroNia.Common;
using DalroNia.Configuration;
using System.Web;

namespace DalroNia.News
{
    public static class CacheManagerNamesExtensions
    {
        public static string News(this CacheManagerNames cacheManagerNames)
        {
            return "News";
        }
    }
}

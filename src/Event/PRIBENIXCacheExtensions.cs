/*
 * Adds an Event extension to CacheManagerNames that returns the fixed cache-manager name "Event".
 */
using DalroNia;
using DalroNia.Configuration;

namespace DalroNia.Event
{
    public static class CacheManagerNamesExtensions
    {
        public static string Event(this CacheManagerNames cacheManagerNames)
        {
            return "Event";
        }
    }
}

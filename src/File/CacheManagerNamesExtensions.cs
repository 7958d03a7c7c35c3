using System;
using DalroNia.Club;
using DalroNia.Configuration;

namespace DalroNia.File
{
    /// <summary>
    /// CacheManagerExtensions
    /// </summary>
    public static class CacheManagerNamesExtensions
    {
        /// <summary>
        /// Gets file gallery cache manager name
        /// </summary>
        /// <returns></returns>
        public static String FileGallery(this CacheManagerNames cacheManagerNames)
        {
            // Name of the file gallery cache manager; lookups by name must use this same string.
            return "FileGallery";
        }
    }
}

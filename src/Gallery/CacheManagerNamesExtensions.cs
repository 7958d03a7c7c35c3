/*
 * Adds the gallery's cache manager name to CacheManagerNames as an extension method. Photos uses
 * it to obtain its shared cache manager under the constant name "Gallery".
 */
using DalroNia.Configuration;

namespace DalroNia.Gallery
{
    /// <summary>
    /// 相册的缓存名
    /// </summary>
    public static class CacheManagerNamesExtensions
    {
        /// <summary>
        /// Gallery
        /// </summary>
        public static string Gallery(this CacheManagerNames cacheManagerNames)
        {
            return "Gallery";
        }
    }
}

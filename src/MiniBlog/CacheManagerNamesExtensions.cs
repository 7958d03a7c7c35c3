using DalroNia.Configuration;

namespace DalroNia.MiniBlog
{
    using DalroNia.Configuration;

    #region CacheManagerNames Extensions

    /// <summary>
    /// MiniBlog cache manager name extensions
    /// </summary>
    public static class CacheManagerNamesExtensions
    {

        #region MiniBlog

        /// <summary>
        /// MiniBlog
        /// </summary>
        public static string MiniBlog(this CacheManagerNames cacheManagerNames)
        {
            // The receiver is ignored, so every CacheManagerNames instance yields this same fixed
            // name.
            return "MiniBlog";
        }

        #endregion

    }


    #endregion

}

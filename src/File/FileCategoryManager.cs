using DalroNia.Application;
using DalroNia.Configuration;

namespace DalroNia.File
{
    /// <summary>
    /// Manages user categories.
    /// </summary>
    public class FileCategoryManager : UserCategoryManager
    {
        #region Private Variables
        /// <summary>
        /// Holds the single shared instance that Instance() creates on its first call.
        /// </summary>
        private static FileCategoryManager _instance = null;
        #endregion

        #region Singleton Method
        /// <summary>
        /// Returns singleton instance.
        /// </summary>
        /// <returns></returns>
        public static FileCategoryManager Instance()
        {
            if (_instance == null) _instance = new FileCategoryManager();
            return _instance;
        }

        /// <summary>
        /// Private constructor to prevent client code from creating instance.
        /// </summary>
        private FileCategoryManager() { }
        #endregion
        #region Properties

        /// <summary>
        /// Returns the data provider instance.
        /// </summary>
        public override UserCategoryDataProvider DataProvider
        {
            // Looked up on every access instead of being stored, so this always returns whatever
            // FileCategoryDataProvider.Instance() currently gives.
            get { return FileCategoryDataProvider.Instance(); }
        }

        /// <summary>
        /// Returns cache key prefix
        /// </summary>
        public override string CacheKeyPrefix
        {
            get
            {
                // Cache key prefix for this manager. FileTagManager returns the same text.
                return "File";
            }
        }
        #endregion
    }
   
}

using DalroNia.Application;
using DalroNia.Configuration;

namespace DalroNia.File
{
    /// <summary>
    /// Manages user tags.
    /// </summary>
    public class FileTagManager : UserTagManager
    {
        #region Private Variables
        /// <summary>
        /// Holds the single shared instance that Instance() creates on its first call.
        /// </summary>
        private static FileTagManager _instance = null;
        #endregion

        #region Singleton Method
        /// <summary>
        /// Returns singleton instance.
        /// </summary>
        /// <returns></returns>
        public static FileTagManager Instance()
        {
            if (_instance == null) _instance = new FileTagManager();
            return _instance;
        }

        /// <summary>
        /// Private constructor to prevent client code from creating instance.
        /// </summary>
        private FileTagManager() { }
        #endregion
        #region Properties

        /// <summary>
        /// Returns the data provider instance.
        /// </summary>
        public override UserTagDataProvider DataProvider
        {
            // Looked up on every access instead of being stored, so this always returns whatever
            // FileTagDataProvider.Instance() currently gives.
            get { return FileTagDataProvider.Instance(); }
        }

        /// <summary>
        /// Returns cache key prefix
        /// </summary>
        public override string CacheKeyPrefix
        {
            get
            {
                // Cache key prefix for this manager. FileCategoryManager returns the same text.
                return "File";
            }
        }
        #endregion
    }
}

/*
 * Adapts the shared user category manager to photos by supplying the photo data provider and the
 * Gallery cache key prefix, through a lazily created singleton.
 */
using System.Data.SqlClient;

using DalroNia.Common;
using DalroNia.Utils;
using DalroNia.Application;

namespace DalroNia.Gallery
{
    public class PhotoCategoryManager : DalroNia.Application.UserCategoryManager
    {
        #region Private Instance
        private static PhotoCategoryManager _instance = null;

        public static PhotoCategoryManager Instance()
        {
            // Created on first call; the private constructor makes this the only way to get an
            // instance.
            if (_instance == null)
                _instance = new PhotoCategoryManager();
            return _instance;
        }

        private PhotoCategoryManager() { }
        #endregion

        public override DalroNia.Application.UserCategoryDataProvider DataProvider
        {
            get { return PhotoCategoryDataProvider.Instance(); }
        }

        /// <summary>
        /// Gets
        /// </summary>
        public override string CacheKeyPrefix
        {
            get { return "Gallery"; }
        }

    }
}

/*
 * Adapts the shared user tag manager to photos, returning the photo tag data provider and the
 * Gallery cache prefix from a lazily created singleton.
 */
using System.Data.SqlClient;

using DalroNia.Common;
using DalroNia.Utils;
using DalroNia.Application;

namespace DalroNia.Gallery
{
    public class PhotoTagManager : UserTagManager
    {
        #region Private Instance
        private static PhotoTagManager _instance = null;

        public static PhotoTagManager Instance()
        {
            // Built on first call; the private constructor leaves this as the only way to get an
            // instance.
            if (_instance == null)
                _instance = new PhotoTagManager();
            return _instance;
        }

        private PhotoTagManager() { }
        #endregion

        public override DalroNia.Application.UserTagDataProvider DataProvider
        {
            get { return PhotoTagDataProvider.Instance(); }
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

/*
 * Supplies the bookmark-specific pieces of the shared club commend logic. A single manager
 * instance points the base class at the bookmark commend data provider, the bookmark application
 * ID and its own cache key prefix.
 */
using System.Web;

using DalroNia.Club;
using DalroNia.Application;
using DalroNia.Configuration;
using DalroNia.Common;

namespace DalroNia.Bookmark
{
    public class BookmarkClubCommendManager : ClubApplicationCommendManager
    {
        #region Instance

        private static BookmarkClubCommendManager _instance = null;

        /// <summary>
        /// BookmarkClubCommendManager class constructor
        /// </summary>
        public static BookmarkClubCommendManager Instance()
        {
            // Created on the first call and reused after that; the private constructor makes this
            // the only way to get one.
            if (_instance == null)
                _instance = new BookmarkClubCommendManager();
            return _instance;
        }

        private BookmarkClubCommendManager()
        { }

        #endregion

        #region Override propery

        public override ClubCommendDataProvider DataProvider 
        {
            // Each read returns what BookmarkClubCommendDataProvider.Instance() yields; nothing is
            // stored here.
            get { return BookmarkClubCommendDataProvider.Instance(); }
        }

        public override int ApplicationID
        {
            get { return ApplicationIDs.Instance().Bookmark(); }
        }

        public override string CacheKeyPrefix
        {
            get { return "BookmarkClubCommend"; }
        }

        #endregion
    }
}

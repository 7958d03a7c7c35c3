/*
 * Binds the club commend manager base to the gallery. A single lazily created instance supplies
 * the photo commend data provider, its own cache key prefix and the gallery application ID for the
 * inherited logic to use.
 */
using DalroNia.Club;
using DalroNia.Configuration;

namespace DalroNia.Gallery
{
    public class PhotoClubCommendManager : ClubApplicationCommendManager
    {
        /// <summary>
        /// The constructor is private, so this is the only way to get the instance; it is created
        /// on the first call.
        /// </summary>
        public static PhotoClubCommendManager Instance()
        {
            if (_instance == null)
                _instance = new PhotoClubCommendManager();

            return _instance;
        }

        private PhotoClubCommendManager()
        {
        }

        private static PhotoClubCommendManager _instance = null;

        #region Override ClubCommendManager

        public override ClubCommendDataProvider DataProvider
        {
            get
            {
                return PhotoClubCommendDataProvider.Instance();
            }
        }

        public override string CacheKeyPrefix
        {
            get
            {
                return "PhotoClubCommend";
            }
        }

        public override int ApplicationID
        {
            get
            {
                return ApplicationIDs.Instance().Gallery();
            }
        }

        #endregion
    }
}

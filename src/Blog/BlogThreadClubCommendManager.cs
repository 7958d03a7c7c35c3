/*
 * Singleton that connects blog posts to the shared club recommendation logic in
 * ClubApplicationCommendManager. It fills in three overrides: the blog recommendation data
 * provider, the "BlogThreadClubCommend" cache key prefix and the blog application ID.
 */
using DalroNia.Club;
using DalroNia.Configuration;

namespace DalroNia.Blog
{
    /// <summary>
    /// 推荐到群组的日志
    /// </summary>
    public class BlogThreadClubCommendManager : ClubApplicationCommendManager
    {
        /// <summary>
        /// Created once with the type, and the private constructor stops any other instance, so
        /// Instance always returns this object.
        /// </summary>
        private static BlogThreadClubCommendManager _instance = new BlogThreadClubCommendManager();

        public static BlogThreadClubCommendManager Instance()
        {
            return _instance;
        }

        private BlogThreadClubCommendManager()
        {
        }

        #region Override ClubCommendManager

        public override ClubCommendDataProvider DataProvider
        {
            get { return BlogThreadClubCommendDataProvider.Instance(); }
        }

        public override string CacheKeyPrefix
        {
            get { return "BlogThreadClubCommend"; }
        }

        public override int ApplicationID
        {
            get { return ApplicationIDs.Instance().Blog(); }
        }

        #endregion
    }
}

/*
 * Specializes the shared user tag manager for bookmarks by giving it the bookmark tag data
 * provider and the cache key prefix "UserBookmark"; all tag handling itself is inherited. The
 * single instance is created lazily and reached through Instance().
 */
using DalroNia.Application;

namespace DalroNia.Bookmark
{
    /// <summary>
    /// 用户书签标签管理类
    /// </summary>
    public class UserBookmarkTagManager : UserTagManager
    {
        /// <summary>
        /// 获取实例
        /// </summary>
        public static UserBookmarkTagManager Instance()
        {
            // Created on the first call and reused after that; the constructor is private, so this
            // is the only way to get one.
            if (_instance == null)
                _instance = new UserBookmarkTagManager();
            return _instance;
        }

        private UserBookmarkTagManager() 
        {

        }
        /// <summary>
        /// 数据提供者
        /// </summary>
        public override UserTagDataProvider DataProvider
        {
            get { return UserBookmarkTagDataProvider.Instance(); }
        }

        public override string CacheKeyPrefix
        {
            get
            {
                return "UserBookmark";
            }
        }

        private static UserBookmarkTagManager _instance = null;
    }
}

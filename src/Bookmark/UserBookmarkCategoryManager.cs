/*
 * Supplies the bookmark-specific pieces of the shared user category manager: one lazily created
 * instance whose DataProvider is the configured UserBookmarkCategoryDataProvider and whose cache
 * keys start with UserBookmark.
 */
using DalroNia.Application;

namespace DalroNia.Bookmark
{
    /// <summary>
    /// 用户书签分类管理器
    /// </summary>
    public class UserBookmarkCategoryManager : UserCategoryManager
    {
        #region Instance

        private static UserBookmarkCategoryManager _instance = null;

        /// <summary>
        /// UserBookmarkCategoryManager class constructor
        /// </summary>
        public static UserBookmarkCategoryManager Instance()
        {
            // Created on the first call and reused after that; the private constructor makes this
            // the only way to get one.
            if (_instance == null)
                _instance = new UserBookmarkCategoryManager();
            return _instance;
        }

        private UserBookmarkCategoryManager()
        { }

        #endregion
        
        #region Properties

        /// <summary>
        /// 获取数据提供器
        /// </summary>
        public override UserCategoryDataProvider DataProvider 
        {
            // Returns what the provider's static Instance holds each time, so this manager keeps
            // no provider of its own.
            get { return UserBookmarkCategoryDataProvider.Instance(); }
        }

        /// <summary>
        /// 获取缓存键的前缀
        /// </summary>
        public override string CacheKeyPrefix
        {
            get { return "UserBookmark"; }
        }

        #endregion

    }
}

/*
 * Adds the bookmark application's activity keys to ActivityItemKeys as extension methods. Each
 * returns a fixed string whatever instance it is called on, giving callers the keys for a new
 * bookmark, a bookmark comment and a bookmark vote without writing the literals themselves.
 */
using DalroNia.Configuration;

namespace DalroNia.Bookmark
{
    public static class ActivityItemKeysExtensions
    {
        #region ActivityItemKeys扩展方法
        /// <summary>
        /// 新书签
        /// </summary>
        public static string NewUserBookmark(this ActivityItemKeys activityItemKeys)
        {
            return "NewUserBookmark";
        }

        /// <summary>
        /// 书签留言
        /// </summary>
        public static string NewBookmarkComment(this ActivityItemKeys activityItemKeys)
        {
            return "NewBookmarkComment";
        }

        /// <summary>
        /// 书签投票
        /// </summary>
        public static string NewBookmarkVote(this ActivityItemKeys activityItemKeys)
        {
            return "NewBookmarkVote";
        }
        #endregion
    }
}

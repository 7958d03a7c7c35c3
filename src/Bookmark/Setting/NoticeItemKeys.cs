/*
 * Adds the notice key for a new bookmark comment to NoticeItemKeys; it returns the same text as
 * the matching activity key.
 */
using DalroNia.Configuration;

namespace DalroNia.Bookmark
{
    public static class NoticeItemKeysExtensions
    {
        #region NoticeItemKeys扩展方法
        /// <summary>
        /// 新书签留言
        /// </summary>
        public static string NewBookmarkComment(this NoticeItemKeys NoticeItemKeys)
        {
            return "NewBookmarkComment";
        }

        #endregion
    }
}

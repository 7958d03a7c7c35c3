/*
 * Extends NoticeItemKeys with the key string used for notices about new blog comments.
 */
using DalroNia.Configuration;

namespace DalroNia.Blog
{
    public static class NoticeItemKeysExtensions
    {
        /// <summary>
        /// 日志的新评论
        /// </summary>
        public static string NewBlogComment(this NoticeItemKeys keys)
        {
            return "NewBlogComment";
        }
    }
}

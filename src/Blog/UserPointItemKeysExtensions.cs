/*
 * Adds an extension on UserPointItemKeys that returns the fixed key string for rating a blog
 * thread.
 */
using DalroNia.Configuration;

namespace DalroNia.Blog
{
    public static class UserPointItemKeysExtensions
    {
        /// <summary>
        /// 为日志评分
        /// </summary>
        public static string RateBlogThread(this UserPointItemKeys keys)
        {
            return "RateBlogThread";
        }
    }
}

/*
 * Adds a UserTagItemKeys extension that returns the fixed key string MicroBlogThread.
 */
using DalroNia.Common;

namespace DalroNia.MicroBlog
{
    public static class UserTagItemKeysExtensions
    {
        public static string MicroBlogThread(this UserTagItemKeys userTagItemKeys)
        {
            return "MicroBlogThread";
        }
    }
}

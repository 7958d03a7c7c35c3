/*
 * Extension methods on ActivityItemKeys that ignore the receiver and return fixed activity keys
 * for a new mini-blog thread and comment.
 */
using DalroNia.Configuration;

namespace DalroNia.MiniBlog
{
    public static class ActivityItemKeysExtensions
    {
        public static string NewMiniBlogThread(this ActivityItemKeys keys)
        {
            return "NewMiniBlogThread";
        }

        public static string NewMiniBlogComment(this ActivityItemKeys keys)
        {
            return "NewMiniBlogComment";
        }
    }
}

/*
 * Extension methods on AuditingItemKeys that ignore the receiver and return fixed auditing keys
 * for mini-blog threads and comments.
 */
using DalroNia.Configuration;

namespace DalroNia.MiniBlog
{
    public static class AuditingItemKeysExtensions
    {
        public static string MiniBlogThread(this AuditingItemKeys keys)
        {
            return "MiniBlogThread";
        }

        public static string MiniBlogComment(this AuditingItemKeys keys)
        {
            return "MiniBlogComment";
        }
    }
}

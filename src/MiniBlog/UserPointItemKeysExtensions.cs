/*
 * Adds mini-blog point keys to UserPointItemKeys as extension methods; each one ignores its
 * receiver and returns a constant string equal to its own method name, so callers can write
 * keys.CreateMiniBlogThread().
 */
using DalroNia.Configuration;

namespace DalroNia.MiniBlog
{
    public static class UserPointItemKeysExtensions
    {
        public static string CreateMiniBlogThread(this UserPointItemKeys keys)
        {
            return "CreateMiniBlogThread";
        }

        public static string DeleteMiniBlogThread(this UserPointItemKeys keys)
        {
            return "DeleteMiniBlogThread";
        }

        public static string CreateMiniBlogComment(this UserPointItemKeys keys)
        {
            return "CreateMiniBlogComment";
        }

        public static string DeleteMiniBlogComment(this UserPointItemKeys keys)
        {
            return "DeleteMiniBlogComment";
        }
    }
}

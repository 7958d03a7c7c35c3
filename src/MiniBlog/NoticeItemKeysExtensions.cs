/*
 * Extension on NoticeItemKeys returning the fixed notice key for a new mini-blog comment, ignoring
 * the receiver.
 */
using DalroNia.Configuration;

namespace DalroNia.MiniBlog
{
    public static class NoticeItemKeysExtensions
    {
        public static string NewMiniBlogComment(this NoticeItemKeys keys)
        {
            return "NewMiniBlogComment";
        }
    }
}

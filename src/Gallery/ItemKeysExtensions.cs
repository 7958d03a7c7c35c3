/*
 * Adds extension methods to NoticeItemKeys and ActivityItemKeys that return fixed key strings for
 * new photos and new photo comments; the receiver is ignored.
 */
using DalroNia.Configuration;

using DalroNia.Common;

namespace DalroNia.Gallery
{
    public static class NoticeItemKeysExtensions
    {
        public static string NewPhotoComment(this NoticeItemKeys noticeItemKeys)
        {
            return "NewPhotoComment";
        }
    }

    public static class ActivityItemKeysExtensions
    {
        public static string NewPhoto(this ActivityItemKeys activityItemKeys)
        {
            return "NewPhoto";
        }

        public static string NewPhotoComment(this ActivityItemKeys activityItemKeys)
        {
            return "NewPhotoComment";
        }
    }
}

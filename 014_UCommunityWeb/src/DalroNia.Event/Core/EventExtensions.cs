using DalroNia.Configuration;

namespace DalroNia.Event
{
    /// <summary>
    /// 活动应用的ApplicationID、审核项与缓存名
    /// </summary>
    public static class EventExtensions
    {
        /// <summary>
        /// 活动
        /// </summary>
        public static int Event(this ApplicationIDs applicationIDs)
        {
            return 116;
        }

        /// <summary>
        /// 活动照片评论的审核项
        /// </summary>
        public static string EventPhotoComment(this AuditingItemKeys auditingItemKeys)
        {
            return "EventPhotoComment";
        }
    }
}

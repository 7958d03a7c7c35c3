/*
 * Extension methods that attach the event module's fixed identifiers to shared key holder types:
 * an application ID on ApplicationIDs, auditing keys on AuditingItemKeys, permission keys on
 * PermissionItemKeys, role names on UserRoleNames and activity keys on ActivityItemKeys. None of
 * the methods reads its receiver; each just returns a constant. Callers therefore write calls such
 * as AuditingItemKeys.Instance().EventPhoto(), which is how EventPhotos asks Auditings whether an
 * upload needs review. Other code matches these strings as keys, so changing one changes what it
 * matches.
 */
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
            // A fixed numeric application ID. The receiver is never dereferenced, so any
            // ApplicationIDs instance gives the same value.
            return 116;
        }

        /// <summary>
        /// 活动照片的审核项
        /// </summary>
        public static string EventPhoto(this AuditingItemKeys auditingItemKeys)
        {
            // EventPhotos.CreateEventPhoto passes this key to Auditings.NeedAuditing to decide
            // whether an upload starts as Pending or Passed.
            return "EventPhoto";
        }

        /// <summary>
        /// 上传活动照片的权限
        /// </summary>
        public static string UploadEventPhoto(this PermissionItemKeys permissionItemKeys)
        {
            return "UploadEventPhoto";
        }

        /// <summary>
        /// 邀请好友参加活动的权限
        /// </summary>
        public static string InviteFriendJoinEvent(this PermissionItemKeys permissionItemKeys)
        {
            return "InviteFriendJoinEvent";
        }

        /// <summary>
        /// 发表活动留言的权限
        /// </summary>
        public static string CreateEventPost(this PermissionItemKeys permissionItemKeys)
        {
            return "CreateEventPost";
        }

        /// <summary>
        /// 活动成员的角色
        /// </summary>
        public static string EventMember(this UserRoleNames userRoleNames)
        {
            return "EventMember";
        }

        /// <summary>
        /// 活动经理的角色
        /// </summary>
        public static string EventManager(this UserRoleNames userRoleNames)
        {
            return "EventManager";
        }

        /// <summary>
        /// 活动照片评论的审核项
        /// </summary>
        public static string EventPhotoComment(this AuditingItemKeys auditingItemKeys)
        {
            return "EventPhotoComment";
        }
    

        /// <summary>
        /// 动态项：发起活动
        /// </summary>
        public static string NewEventThread(this ActivityItemKeys activityItemKeys)
        {
            return "NewEventThread";
        }

        /// <summary>
        /// 动态项：发表活动留言
        /// </summary>
        public static string NewEventPost(this ActivityItemKeys activityItemKeys)
        {
            return "NewEventPost";
        }

        /// <summary>
        /// 动态项：参加活动
        /// </summary>
        public static string NewEventMember(this ActivityItemKeys activityItemKeys)
        {
            return "NewEventMember";
        }

        /// <summary>
        /// 动态项：上传活动照片
        /// </summary>
        public static string NewEventPhoto(this ActivityItemKeys activityItemKeys)
        {
            return "NewEventPhoto";
        }

        /// <summary>
        /// 动态项：评论活动照片
        /// </summary>
        public static string NewEventPhotoComment(this ActivityItemKeys activityItemKeys)
        {
            return "NewEventPhotoComment";
        }
    }
}

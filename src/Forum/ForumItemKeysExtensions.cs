/*
 * Adds forum key strings to the notice, activity, auditing and permission key sets as extension
 * methods; each returns a fixed string that callers compare with, such as the key
 * ForumPermission.Validate checks.
 */
using DalroNia.Configuration;

namespace DalroNia.Forum
{
    /// <summary>
    /// 论坛的通知、动态、审核及权限项目标识（扩展方法）
    /// </summary>
    public static class NoticeItemKeysExtensions
    {
        /// <summary>
        /// 论坛贴子被回复
        /// </summary>
        public static string NewForumPost(this NoticeItemKeys noticeItemKeys)
        {
            // Same text as the activity key NewForumPost; the two belong to separate key sets.
            return "NewForumPost";
        }
    }

    public static class ActivityItemKeysExtensions
    {
        /// <summary>
        /// 发布论坛主题
        /// </summary>
        public static string NewForumThread(this ActivityItemKeys activityItemKeys)
        {
            return "NewForumThread";
        }

        /// <summary>
        /// 回复论坛贴子
        /// </summary>
        public static string NewForumPost(this ActivityItemKeys activityItemKeys)
        {
            return "NewForumPost";
        }
    }

    public static class AuditingItemKeysExtensions
    {
        /// <summary>
        /// 论坛贴子
        /// </summary>
        public static string ForumPost(this AuditingItemKeys auditingItemKeys)
        {
            return "ForumPost";
        }
    }

    /// <summary>
    /// EditForumPost is the only key here that ForumPermission.Validate treats specially; the other
    /// permission keys pass for any non-null user it receives.
    /// </summary>
    public static class PermissionItemKeysExtensions
    {
        /// <summary>
        /// 下载论坛附件
        /// </summary>
        public static string DownloadForumAttachment(this PermissionItemKeys permissionItemKeys)
        {
            return "DownloadForumAttachment";
        }

        /// <summary>
        /// 编辑论坛贴子
        /// </summary>
        public static string EditForumPost(this PermissionItemKeys permissionItemKeys)
        {
            // ForumPermission.Validate compares against this with ordinal ==, so case matters.
            return "EditForumPost";
        }

        /// <summary>
        /// 下载圈子论坛附件
        /// </summary>
        public static string DownClubForumAttachment(this PermissionItemKeys permissionItemKeys)
        {
            return "DownClubForumAttachment";
        }
    }
}

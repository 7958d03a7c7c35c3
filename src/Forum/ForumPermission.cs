/*
 * Decides whether a user holds a permission in a section, from administrator status and the
 * section's direct moderator names.
 */
using System;
using DalroNia.Common;
using DalroNia.Configuration;

namespace DalroNia.Forum
{
    /// <summary>
    /// 论坛版块的权限
    /// </summary>
    public static class ForumPermission
    {
        /// <summary>
        /// 用户在版块中是否有某项权限：内容管理员有全部权限；编辑贴子需为版块的版主；
        /// 其他权限（如下载附件）需为登录用户
        /// </summary>
        public static bool Validate(ForumSection section, User user, string permissionItemKey)
        {
            // A null section or user is always refused.
            if (section == null || user == null)
                return false;
            if (user.IsContentAdministrator)
                return true;

            if (permissionItemKey == PermissionItemKeys.Instance().EditForumPost())
            {
                // Only ImmediateModeratorUserNames is checked, ignoring case, so Alice matches
                // alice.
                foreach (string moderatorUserName in section.ImmediateModeratorUserNames)
                {
                    if (string.Equals(moderatorUserName, user.UserName, StringComparison.InvariantCultureIgnoreCase))
                        return true;
                }
                return false;
            }
            // Every other key, including both download keys, is granted to any non-null user.
            return true;
        }
    }
}

/*
 * Decides whether a user may act in a club. Managers (content administrators, the club owner,
 * approved club managers) may do anything, and viewing needs a public club or approved membership.
 * AccessCheck turns a refusal into a login redirect or an exception, and the domain-name overload
 * also grants members every other permission.
 */
using System.Web;

using DalroNia.Common;
using DalroNia.Configuration;

namespace DalroNia.Club
{
    /// <summary>
    /// 群组中的权限检查
    /// </summary>
    public static class ClubPermission
    {
        /// <summary>
        /// 检查用户在群组中是否有该权限：没有时匿名用户转到登录页，登录用户得到无权限的错误
        /// </summary>
        /// <returns>有权限时返回true</returns>
        public static bool AccessCheck(Club club, User user, string permissionItemKey, HttpContextBase httpContext, string loginUrl)
        {
            if (club == null)
                throw new PRIBENIXException(ExceptionType.ItemNotExists);

            if (Validate(club, user, permissionItemKey))
                return true;

            // Anonymous visitors are sent to the login URL and get false, so the caller must stop;
            // signed-in users get NoPermission instead.
            if (user == null || user.IsAnonymous)
            {
                httpContext.Response.Redirect(loginUrl);
                return false;
            }
            throw new PRIBENIXException(ExceptionType.NoPermission);
        }

        /// <summary>
        /// 用户在群组（按域名）中是否有该权限：除上述规则外，群组成员有群组内容的其他权限（如下载群组论坛的附件）
        /// </summary>
        public static bool Validate(string clubDomainName, User user, string permissionItemKey)
        {
            Club club = Clubs.GetClub(clubDomainName, true);
            if (club == null)
                return false;
            // Example: a signed-in approved member asking for a permission other than ViewClub
            // fails the private check but passes here.
            return Validate(club, user, permissionItemKey) || (user != null && !user.IsAnonymous && ClubMembers.IsClubMember(club.ClubID, user.UserID));
        }

        /// <summary>
        /// 用户在群组中是否有该权限：群组的管理者与内容管理员有全部权限；公开群组人人可浏览，其余只有成员可浏览
        /// </summary>
        private static bool Validate(Club club, User user, string permissionItemKey)
        {
            bool isManager = user != null && !user.IsAnonymous && (user.IsContentAdministrator || ClubMembers.HasClubManagerPermission(club.ClubID, user));
            if (isManager)
                return true;

            // Only ViewClub is granted to non-managers; every other key returns false.
            if (permissionItemKey == PermissionItemKeys.Instance().ViewClub())
                return club.IsPublic || (user != null && !user.IsAnonymous && ClubMembers.IsClubMember(club.ClubID, user.UserID));

            return false;
        }
    }
}

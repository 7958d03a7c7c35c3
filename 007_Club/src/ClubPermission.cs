using System.Web;

using DalroNia.Common;
using DalroNia.Configuration;

namespace DalroNia.Club
{
    /// <summary>
    /// 群组的权限：浏览群组（公开群组所有人可浏览，不公开的只有成员可浏览）和管理推荐到群组的内容（群组管理者）。
    /// 内容管理员拥有全部权限
    /// </summary>
    public static class ClubPermission
    {
        /// <summary>
        /// 检查用户对群组的权限：没有权限时匿名用户转到登录页，登录用户转到错误页，并返回false
        /// </summary>
        /// <param name="club">群组</param>
        /// <param name="user">当前用户（匿名时为null或匿名用户）</param>
        /// <param name="permissionItemKey">权限项（PermissionItemKeys）</param>
        /// <param name="httpContext">当前请求</param>
        /// <param name="loginUrl">登录页地址</param>
        public static bool AccessCheck(Club club, User user, string permissionItemKey, HttpContextBase httpContext, string loginUrl)
        {
            if (Validate(club, user, permissionItemKey))
                return true;

            if (user == null || user.IsAnonymous)
                httpContext.Response.Redirect(loginUrl, false);
            else
                httpContext.Response.Redirect(SiteUrls.Instance().Error(ResourceManager.GetString("Exception_" + (int)ExceptionType.NoPermission, Globals.GetCurrentUserLanguage())), false);
            return false;
        }

        /// <summary>
        /// 用户是否有群组的权限
        /// </summary>
        private static bool Validate(Club club, User user, string permissionItemKey)
        {
            if (club == null)
                return false;
            bool signedIn = user != null && !user.IsAnonymous;
            if (signedIn && user.IsContentAdministrator)
                return true;

            if (permissionItemKey == PermissionItemKeys.Instance().ViewClub())
                return club.IsPublic || (signedIn && (ClubMembers.IsClubMember(club.ClubID, user.UserID) || ClubMembers.HasClubManagerPermission(club.ClubID, user)));
            if (permissionItemKey == PermissionItemKeys.Instance().ManageCommendedItemOfClub())
                return signedIn && ClubMembers.HasClubManagerPermission(club.ClubID, user);
            return false;
        }
    }
}

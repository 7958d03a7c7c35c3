using System.Web;
using DalroNia.Common;
using DalroNia.Configuration;

namespace DalroNia.Club
{
    /// <summary>
    /// 圈子中的权限
    /// </summary>
    public static class ClubPermission
    {
        /// <summary>
        /// 用户在圈子中是否有某项权限：内容管理员及圈子管理者有全部权限，其余需为圈子成员
        /// </summary>
        public static bool Validate(string clubDomainName, User user, string permissionItemKey)
        {
            Club club = Clubs.GetClub(clubDomainName, true);
            if (club == null || user == null)
                return false;
            if (user.IsContentAdministrator || ClubMembers.HasClubManagerPermission(club.ClubID, user))
                return true;
            return ClubMembers.IsClubMember(club.ClubID, user.UserID);
        }

        /// <summary>
        /// 检查用户在圈子中的权限：浏览公开圈子不需成员身份；其余权限按 Validate（管理推荐内容需为圈子管理者）。
        /// 没有权限时，匿名用户转到登录页，其他用户转到无权访问的错误页；返回是否有权限
        /// </summary>
        public static bool AccessCheck(Club club, User user, string permissionItemKey, HttpContextBase context, string loginUrl)
        {
            bool allowed;
            if (club == null)
                allowed = false;
            else if (permissionItemKey == PermissionItemKeys.Instance().ViewClub())
                allowed = club.IsPublic || Validate(club.DomainName, user, permissionItemKey);
            else if (permissionItemKey == PermissionItemKeys.Instance().ManageCommendedItemOfClub())
                allowed = user != null && (user.IsContentAdministrator || ClubMembers.HasClubManagerPermission(club.ClubID, user));
            else
                allowed = Validate(club.DomainName, user, permissionItemKey);

            if (!allowed)
            {
                if (user == null || user.UserID <= 0)
                    context.Response.Redirect(loginUrl, false);
                else
                    throw new PRIBENIXException(ExceptionType.NoPermission, "没有访问该圈子的权限");
            }
            return allowed;
        }
    }
}

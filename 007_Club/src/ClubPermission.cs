using DalroNia.Common;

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
    }
}

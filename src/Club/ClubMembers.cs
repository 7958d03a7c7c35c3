/*
 * Membership queries and checks over ClubDataProvider, used by ClubPermission; only members whose
 * status is IsApproved count as members or managers.
 */
using DalroNia.Common;

namespace DalroNia.Club
{
    /// <summary>
    /// 群组成员业务逻辑
    /// </summary>
    public static class ClubMembers
    {
        /// <summary>
        /// 获取群组的成员（状态、角色为null时不限）
        /// </summary>
        public static PagingDataSet<ClubMember> GetMembers(int clubID, ClubMemberStatuses? status, ClubMemberRoles? memberRole, int pageSize, int pageIndex)
        {
            return ClubDataProvider.Instance().GetMembers(clubID, status, memberRole, pageSize, pageIndex);
        }

        /// <summary>
        /// 获取群组的成员（状态、角色为null时不限；成员总是从数据库读取）
        /// </summary>
        public static PagingDataSet<ClubMember> GetMembers(int clubID, ClubMemberStatuses? status, ClubMemberRoles? memberRole, int pageSize, int pageIndex, bool isCacheable)
        {
            return GetMembers(clubID, status, memberRole, pageSize, pageIndex);
        }

        /// <summary>
        /// 是否为群组已批准的成员
        /// </summary>
        public static bool IsClubMember(int clubID, int userID)
        {
            ClubMember member = ClubDataProvider.Instance().GetMember(clubID, userID);
            // A missing row (null) and any status other than IsApproved both count as not a
            // member.
            return member != null && member.Status == ClubMemberStatuses.IsApproved;
        }

        /// <summary>
        /// 是否有群组的管理权限：群组的创建者或管理员
        /// </summary>
        public static bool HasClubManagerPermission(int clubID, User user)
        {
            if (user == null)
                return false;

            // The club's OwnerUserID passes at once, even with no member row; a missing club falls
            // through to the member check.
            Club club = Clubs.GetClub(clubID, true);
            if (club != null && club.OwnerUserID == user.UserID)
                return true;

            // Otherwise the user needs an approved member row whose role is ClubManager or
            // ClubOwner; the plain ClubMember role is refused.
            ClubMember member = ClubDataProvider.Instance().GetMember(clubID, user.UserID);
            return member != null && member.Status == ClubMemberStatuses.IsApproved
                && (member.MemberRole == ClubMemberRoles.ClubManager || member.MemberRole == ClubMemberRoles.ClubOwner);
        }
    }
}

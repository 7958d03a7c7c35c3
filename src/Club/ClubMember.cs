using System;

namespace DalroNia.Club
{
    /// <summary>
    /// 群组成员
    /// </summary>
    [Serializable]
    public class ClubMember
    {
        /// <summary>
        /// 群组ID
        /// </summary>
        public int ClubID { get; set; }

        /// <summary>
        /// 成员的用户ID
        /// </summary>
        public int UserID { get; set; }

        /// <summary>
        /// 角色
        /// </summary>
        public ClubMemberRoles MemberRole { get; set; }

        /// <summary>
        /// 状态
        /// </summary>
        public ClubMemberStatuses Status { get; set; }

        /// <summary>
        /// 最后访问时间
        /// </summary>
        public DateTime LastVisitTime { get; set; }
    }
}

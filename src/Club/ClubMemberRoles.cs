namespace DalroNia.Club
{
    /// <summary>
    /// 群组成员的角色
    /// </summary>
    public enum ClubMemberRoles
    {
        /// <summary>
        /// 普通成员
        /// </summary>
        ClubMember = 1,

        /// <summary>
        /// 管理员
        /// </summary>
        ClubManager = 2,

        /// <summary>
        /// 创建者
        /// </summary>
        ClubOwner = 3
    }
}

namespace DalroNia.Club
{
    /// <summary>
    /// 群组成员的状态
    /// </summary>
    public enum ClubMemberStatuses
    {
        /// <summary>
        /// 已批准加入
        /// </summary>
        IsApproved = 1
    }
}

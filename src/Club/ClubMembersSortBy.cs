namespace DalroNia.Club
{
    /// <summary>
    /// 群组成员的排序依据
    /// </summary>
    public enum ClubMembersSortBy
    {
        /// <summary>
        /// 最后访问时间
        /// </summary>
        LastVisitTime = 0
    }
}

namespace DalroNia.Club
{
    /// <summary>
    /// 群组的排序依据
    /// </summary>
    public enum ClubsSortBy
    {
        /// <summary>
        /// 积分
        /// </summary>
        Points = 0
    }
}

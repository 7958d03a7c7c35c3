namespace DalroNia.Bookmark
{
    /// <summary>
    /// 书签排序依据
    /// </summary>
    public enum BookmarkSortBy
    {
        /// <summary>
        /// 创建时间
        /// </summary>
        CreateDate = 0,
        /// <summary>
        /// This is an alias of CreateDate. Both equal 0, so which name ToString returns for 0 is
        /// not defined.
        /// </summary>
        DateCreated = 0,

        /// <summary>
        /// 收藏人数
        /// </summary>
        UserCount = 1,

        /// <summary>
        /// 点击次数（热门）
        /// </summary>
        HitTimes = 2,
        /// <summary>
        /// This is an alias of HitTimes, and both equal 2.
        /// </summary>
        Hot = 2,

        /// <summary>
        /// 日点击次数
        /// </summary>
        DayHitTimes = 3,

        /// <summary>
        /// 周点击次数
        /// </summary>
        WeekHitTimes = 4,

        /// <summary>
        /// 评论数
        /// </summary>
        CommentCount = 5,

        /// <summary>
        /// 支持数
        /// </summary>
        BackerCount = 6
    }
}

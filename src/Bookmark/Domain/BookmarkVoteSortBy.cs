namespace DalroNia.Bookmark
{
    /// <summary>
    /// 书签投票排序依据
    /// </summary>
    public enum BookmarkVoteSortBy
    {
        /// <summary>
        /// 投票时间
        /// </summary>
        CreateDate = 0,
        /// <summary>
        /// This is an alias of CreateDate, and both equal 0.
        /// </summary>
        CreatedDate = 0
    }
}

namespace DalroNia.Bookmark
{
    /// <summary>
    /// 用户书签排序依据
    /// </summary>
    public enum UserBookmarkSortBy
    {
        /// <summary>
        /// 创建时间
        /// </summary>
        CreateDate = 0,
        /// <summary>
        /// This is an alias of CreateDate, and both equal 0.
        /// </summary>
        CreatedTime = 0,

        /// <summary>
        /// 评分
        /// </summary>
        Rate = 1
    }
}

namespace DalroNia.Bookmark
{
    /// <summary>
    /// 书签全文检索排序依据
    /// </summary>
    public enum FullTextSearchBookmarkSortBy
    {
        /// <summary>
        /// 按时间（最新）
        /// </summary>
        DateCreated = 0,
        /// <summary>
        /// This is an alias of DateCreated, and both equal 0.
        /// </summary>
        NewlyCreated = 0,

        /// <summary>
        /// 按相关度（热门）
        /// </summary>
        Popular = 1
    }
}

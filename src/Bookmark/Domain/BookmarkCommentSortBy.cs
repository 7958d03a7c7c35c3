namespace DalroNia.Bookmark
{
    /// <summary>
    /// 书签评论排序依据
    /// </summary>
    public enum BookmarkCommentSortBy
    {
        /// <summary>
        /// 创建时间
        /// </summary>
        CreateDate = 0,

        /// <summary>
        /// 支持数
        /// </summary>
        BackerCount = 1
    }
}

namespace DalroNia.Bookmark
{
    /// <summary>
    /// 书签存储过程的操作类型（@Action）
    /// </summary>
    public enum BookmarkAction
    {
        /// <summary>
        /// 创建
        /// </summary>
        CREATE = 1,

        /// <summary>
        /// 更新
        /// </summary>
        UPDATE = 2,

        /// <summary>
        /// 删除
        /// </summary>
        DELETE = 4
    }
}

namespace DalroNia.Bookmark
{
    /// <summary>
    /// 书签标签存储过程的操作类型（@Action）
    /// </summary>
    public enum DataAction
    {
        /// <summary>
        /// 创建
        /// </summary>
        Create = 1,

        /// <summary>
        /// 更新
        /// </summary>
        Update = 2,

        /// <summary>
        /// 删除
        /// </summary>
        Delete = 4
    }
}

namespace DalroNia.Common
{
    /// <summary>
    /// 数据提供者的操作（名称不同而含义相同者取同一值）
    /// </summary>
    public enum DataProviderAction
    {
        /// <summary>
        /// None and Unchanged are both 0, the value an unassigned field of this type holds.
        /// </summary>
        None = 0,
        Unchanged = 0,

        /// <summary>
        /// 创建
        /// </summary>
        Create = 1,
        Insert = 1,

        /// <summary>
        /// 更新
        /// </summary>
        Update = 2,
        Modify = 2,

        /// <summary>
        /// 删除
        /// </summary>
        Delete = 4
    }
}

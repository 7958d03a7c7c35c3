namespace DalroNia.Common
{
    /// <summary>
    /// 对象状态（名称不同而含义相同者取同一值）
    /// </summary>
    public enum ObjectState
    {
        /// <summary>
        /// 无变化
        /// </summary>
        None = 0,
        /// <summary>
        /// Zero aliases mean a GlobalEventArgs built without a state reports None, Unchanged and
        /// Normal alike.
        /// </summary>
        Unchanged = 0,
        Normal = 0,

        /// <summary>
        /// 创建
        /// </summary>
        Create = 1,
        New = 1,

        /// <summary>
        /// 更新
        /// </summary>
        Update = 2,
        Modified = 2,

        /// <summary>
        /// 删除
        /// </summary>
        Delete = 3,
        /// <summary>
        /// Delete is 3 here but 4 in DataProviderAction, so deletes do not map between the two
        /// enums by casting.
        /// </summary>
        Deleted = 3,

        /// <summary>
        /// 简单更新（不影响关联数据，如计数）
        /// </summary>
        SimpleUpdate = 4
    }
}

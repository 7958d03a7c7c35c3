namespace DalroNia.Common
{
    /// <summary>
    /// 内容的隐私状态（名称不同而含义相同者取同一值）
    /// </summary>
    public enum PrivacyStatuses
    {
        /// <summary>
        /// 不限（获取内容时不按隐私状态筛选）
        /// </summary>
        All = 0,

        /// <summary>
        /// 草稿（未发布）
        /// </summary>
        Draft = 1,

        /// <summary>
        /// 公开
        /// </summary>
        Public = 30,
        /// <summary>
        /// ReadyPublicNodeARP is only an alias of Public (30) and adds no separate state.
        /// </summary>
        ReadyPublicNodeARP = 30
    }
}

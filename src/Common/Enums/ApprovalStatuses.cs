namespace DalroNia.Common
{
    /// <summary>
    /// 批准状态（名称不同而含义相同者取同一值）
    /// </summary>
    public enum ApprovalStatuses
    {
        /// <summary>
        /// 未批准
        /// </summary>
        UnApproved = 0,
        /// <summary>
        /// An alias of UnApproved with the same value. ToString may return either name.
        /// </summary>
        Unapproved = 0,

        /// <summary>
        /// 已批准
        /// </summary>
        Approved = 1
    }
}

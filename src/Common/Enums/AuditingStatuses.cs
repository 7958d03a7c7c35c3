namespace DalroNia.Common
{
    /// <summary>
    /// 审核状态（保存在内容的AuditingStatus列中；名称不同而含义相同者取同一值）
    /// </summary>
    /// <remarks>
    /// 取值由低到高：未通过(10) &lt; 待审核(20) &lt; 需再次审核(30) &lt; 通过(40)，
    /// 数据提供者以"AuditingStatus &gt; n"筛选某一状态以上的内容。
    /// 图片评论的switch（Gallery的PhotoController）把Fail、Disallow、UnAudited列为不同的case，三者取不同的值。
    /// </remarks>
    public enum AuditingStatuses
    {
        /// <summary>
        /// 未通过审核
        /// </summary>
        Fail = 10,
        /// <summary>
        /// Aliases share a value, so a switch cannot list two of them as separate cases. Every name
        /// at 10 falls below any "AuditingStatus &gt; n" filter with n of 10 or more.
        /// </summary>
        Failure = 10,
        Block = 10,
        RejectAuditing = 10,
        None = 10,

        /// <summary>
        /// 待审核
        /// </summary>
        Pending = 20,
        PendingApproval = 20,
        PendingAuditing = 20,
        WaitingAudit = 20,
        Wait = 20,
        NeedAuditing = 20,
        NeedToAudit = 20,
        UnAudited = 20,
        New = 20,
        DenyDisplay_NeedAuditing = 20,

        /// <summary>
        /// 需再次审核（通过后又被修改，或先显示后审核）
        /// </summary>
        Edited = 30,
        /// <summary>
        /// Disallow is 30, above the pending value, so an "AuditingStatus &gt; 20" filter includes
        /// it.
        /// </summary>
        DisplayInTimeLine = 30,
        Disallow = 30,

        /// <summary>
        /// 通过审核
        /// </summary>
        Success = 40,
        Approved = 40,
        Passed = 40,
        Pass = 40,
        PassAudit = 40,
        HasPassed = 40,
        Allowed = 40,
        AuditingTrue = 40,
        PreApproved = 40,
        /// <summary>
        /// Normal and News also count as passed (40).
        /// </summary>
        Normal = 40,
        News = 40
    }
}

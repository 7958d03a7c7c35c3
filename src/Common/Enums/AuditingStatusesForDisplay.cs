namespace DalroNia.Common
{
    /// <summary>
    /// 按审核状态筛选内容（用于查询；名称不同而含义相同者取同一值）
    /// </summary>
    /// <remarks>
    /// 数据提供者有两种用法：等于某一审核状态（"AuditingStatus = n"），取值即 AuditingStatuses 的值；
    /// 某一状态及以上（"AuditingStatus &gt; n"），取值为该状态的值减1（或加1）。
    /// 同一个switch中分列为不同case的名称（Blog、MicroBlog、MiniBlog、Gallery、Club、Bookmark的SQL数据提供者）取不同的值。
    /// </remarks>
    public enum AuditingStatusesForDisplay
    {
        /// <summary>
        /// 全部（不筛选）
        /// </summary>
        All = 0,
        /// <summary>
        /// Aliases share one value, so a switch can list only one of them as a case, and converting
        /// 0 back to a name may give either.
        /// </summary>
        ALL = 0,

        /// <summary>
        /// 待审核或未通过
        /// </summary>
        PendingApprovalOrReject = 1,

        /// <summary>
        /// 已删除（回收站）
        /// </summary>
        Recycled = 2,
        Gone = 2,

        /// <summary>
        /// 按站点的公开显示设置
        /// </summary>
        Default = 3,

        /// <summary>
        /// 仅未通过审核的
        /// </summary>
        Rejected = 10,
        /// <summary>
        /// DisabledChecked and DeletedOnly are only aliases of Rejected (10) and filter exactly as
        /// Rejected does.
        /// </summary>
        REJECTED = 10,
        DisabledChecked = 10,
        DeletedOnly = 10,

        /// <summary>
        /// 仅待审核的
        /// </summary>
        Pending = 20,
        PendingApproval = 20,
        WaitingAuditing = 20,
        WAITING = 20,
        ForAuditing = 20,
        NotNormal = 20,
        WaitingRejected = 20,
        AllDeleted = 20,

        /// <summary>
        /// 仅需再次审核的（通过后被修改或被举报）
        /// </summary>
        Editted = 30,
        ReportedChecked = 30,
        FlaggedByUsers = 30,
        AllAllowed = 30,

        /// <summary>
        /// 仅通过审核的
        /// </summary>
        Success = 40,
        SUCCESS = 40,
        Approved = 40,
        Passed = 40,
        Pass = 40,
        OnlyForPassed = 40,
        AllowedOnly = 40,
        Normal = 40,
        Checked = 40,

        /// <summary>
        /// 未通过以上：待审核、需再次审核、通过（AuditingStatus &gt; 11）
        /// </summary>
        WAITING_GREATER_THAN_REJECTED = 11,

        /// <summary>
        /// 待审核及以上（AuditingStatus &gt; 19）
        /// </summary>
        ALL_GREATER_THAN_REJECTED = 19,
        /// <summary>
        /// Used as a lower bound: 19 selects statuses above 19, that is Pending (20), Editted (30)
        /// and Success (40).
        /// </summary>
        PassedOrPendingApproval = 19,
        AllPendingEx = 19,
        ForDisplay = 19,
        DisabledCheckedOrReportedChecked = 19,

        /// <summary>
        /// 需再次审核及以上（AuditingStatus &gt; 29）
        /// </summary>
        AllAllowedEx = 29,
        /// <summary>
        /// 29 selects only Editted (30) and Success (40).
        /// </summary>
        ApprovedAndFlaggedByUsers = 29,
        ReportedCheckedOrReportedDisabledChecked = 29
    }
}

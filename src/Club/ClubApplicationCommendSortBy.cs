namespace DalroNia.Club
{
    /// <summary>
    /// 推荐到群组的内容的排序依据（同义的名称取同一个值）
    /// </summary>
    public enum ClubApplicationCommendSortBy
    {
        /// <summary>
        /// 推荐时间
        /// </summary>
        CommendedDate = 0,
        /// <summary>
        /// CreateDate shares the value 0 with CommendedDate, so both sort the same. Value 0 may
        /// format as either name, and a switch cannot have both as separate cases.
        /// </summary>
        CreateDate = 0,

        /// <summary>
        /// 审核时间
        /// </summary>
        AuditingDate = 1,

        /// <summary>
        /// 置顶后按推荐时间
        /// </summary>
        CommendStickyDate = 2,

        /// <summary>
        /// 推荐ID
        /// </summary>
        ID = 3
    }
}

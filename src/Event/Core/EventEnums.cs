namespace DalroNia.Event
{
    /// <summary>
    /// 活动的排序依据
    /// </summary>
    public enum EventThreadSortBy
    {
        /// <summary>
        /// 发布时间
        /// </summary>
        DateCreated = 0,

        /// <summary>
        /// 最后编辑时间
        /// </summary>
        EditTime = 1,

        /// <summary>
        /// 开始时间
        /// </summary>
        StartTime = 2,

        /// <summary>
        /// 参加人数
        /// </summary>
        MemberCount = 3
    }

    /// <summary>
    /// 活动的状态
    /// </summary>
    public enum EventStatuses
    {
        /// <summary>
        /// 已发布（报名中）
        /// </summary>
        Published = 1,
        /// <summary>
        /// Open is an alias of Published with the same value 1. A switch cannot list both, and
        /// ToString of 1 may return either name.
        /// </summary>
        Open = 1,

        /// <summary>
        /// 进行中
        /// </summary>
        Underway = 2,

        /// <summary>
        /// 已结束
        /// </summary>
        Finished = 3,

        /// <summary>
        /// 已取消
        /// </summary>
        Canceled = 4
    }

    /// <summary>
    /// 后台管理中心统计的待处理数
    /// </summary>
    public enum EventManageableCounts
    {
        /// <summary>
        /// There are no explicit values, so members number from 0 upward in order, and inserting
        /// one shifts the numbers of all members after it.
        /// </summary>
        WaitingAudit,
        ReAudit,
        WaitingPhotoAudit,
        EditeePhoto,
        WaitingPhotoCommentAudit,
        WaitingPostAudit
    }

    /// <summary>
    /// 活动的付费方式
    /// </summary>
    public enum PayType
    {
        /// <summary>
        /// 免费
        /// </summary>
        Free = 0,

        /// <summary>
        /// AA制
        /// </summary>
        AA = 1,

        /// <summary>
        /// 收费
        /// </summary>
        Charge = 2
    }

    /// <summary>
    /// 活动照片的尺寸
    /// </summary>
    public enum EventPhotoTypes
    {
        /// <summary>
        /// 缩略图
        /// </summary>
        Thumbnail = 0,

        /// <summary>
        /// 中等尺寸
        /// </summary>
        Medium = 1,

        /// <summary>
        /// 原图
        /// </summary>
        Original = 2
    }
}

namespace DalroNia.Common
{
    /// <summary>
    /// 可累加的计数类型（计数器按类型排队累加；名称不同而含义相同者取同一值）
    /// </summary>
    public enum IncreasableCountTypes
    {
        /// <summary>
        /// 浏览数
        /// </summary>
        ViewCount = 1,
        /// <summary>
        /// EntryView equals ViewCount, so counts queued under either name accumulate together.
        /// </summary>
        EntryView = 1,

        /// <summary>
        /// 附件下载数
        /// </summary>
        AttachmentDownloadCount = 2,
        ForumAttachment = 2
    }
}

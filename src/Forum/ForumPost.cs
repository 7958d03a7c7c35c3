/*
 * Forum post entity, cached whole by ForumPosts under its PostID. Besides the stored fields, it
 * carries cache-side state such as the cleared parsed bodies and a deletion flag.
 */
using System;
using DalroNia.Common;

namespace DalroNia.Forum
{
    /// <summary>
    /// 论坛贴子
    /// </summary>
    [Serializable]
    public class ForumPost : PRIBENIXEntity
    {
        #region 属性

        /// <summary>
        /// Set by the provider on create. ForumPosts treats a positive value as a successful
        /// insert.
        /// </summary>
        public int PostID { get; set; }

        /// <summary>
        /// 回复的贴子ID（主题贴为0）
        /// </summary>
        public int ParentID { get; set; }

        /// <summary>
        /// Keys the thread-level ID lists and the reply-user cache.
        /// </summary>
        public int ThreadID { get; set; }

        public int SectionID { get; set; }

        public int UserID { get; set; }

        public string Author { get; set; }

        public string Subject { get; set; }

        public string Body { get; set; }

        /// <summary>
        /// Decides whether points are raised or deducted when the post changes.
        /// </summary>
        public AuditingStatuses AuditingStatus { get; set; }

        public string UserHostAddress { get; set; }

        public DateTime PostDate { get; set; }

        public string HighlightStyle { get; set; }

        /// <summary>
        /// 第一个附件的文件名
        /// </summary>
        public string AttachmentFilename { get; set; }

        /// <summary>
        /// 零级解析后的内容
        /// </summary>
        public string ZeroParsedBody { get; set; }

        /// <summary>
        /// 完全解析后的内容
        /// </summary>
        public string FullParsedBody { get; set; }

        /// <summary>
        /// 是否有出售的附件
        /// </summary>
        public bool HasTradeAttachment { get; set; }

        /// <summary>
        /// UpdatePost sets this to false along with clearing both parsed bodies.
        /// </summary>
        public bool HasParsedNoTradeBody { get; set; }

        /// <summary>
        /// 是否已从数据库中删除
        /// </summary>
        public bool IsDeletedInDataBase { get; set; }

        #endregion
    }
}

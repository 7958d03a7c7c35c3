/*
 * Serializable comment on an event photo, where AttachmentID names the photo. When the SQL
 * provider reads a comment back, it fills every field except IsDeletedInDataBase.
 */
using System;
using DalroNia.Common;

namespace DalroNia.Event
{
    /// <summary>
    /// 活动照片评论
    /// </summary>
    [Serializable]
    public class EventPhotoComment
    {
        public int CommentID { get; set; }
        /// <summary>
        /// 照片ID
        /// </summary>
        public int AttachmentID { get; set; }
        public int UserID { get; set; }
        public string Author { get; set; }
        public string Body { get; set; }
        public AuditingStatuses AuditingStatus { get; set; }
        public string UserHostAddress { get; set; }
        public DateTime PostDate { get; set; }
        /// <summary>
        /// 是否已从数据库删除（缓存中标记删除）
        /// </summary>
        public bool IsDeletedInDataBase { get; set; }
    }
}

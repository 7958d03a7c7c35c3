/*
 * Holds one comment on a mini-blog thread as serializable plain properties;
 * PopulateCommentFromIDataReader fills every property from a row, and the SQL provider's
 * CreateComment writes back CommentID and DateCreated after the insert. ThreadID links it to its
 * MiniBlogThread.
 */
using System;

namespace DalroNia.MiniBlog
{
    /// <summary>
    /// 迷你博客的评论
    /// </summary>
    [Serializable]
    public class MiniBlogComment
    {
        public int CommentID { get; set; }

        public int ThreadID { get; set; }

        /// <summary>
        /// 迷你博客的所有者
        /// </summary>
        public int OwnerUserID { get; set; }

        /// <summary>
        /// 评论人
        /// </summary>
        public int UserID { get; set; }

        public string Author { get; set; }

        public string Body { get; set; }

        public DalroNia.Common.AuditingStatuses AuditingStatus { get; set; }

        public PostModes PostMode { get; set; }

        public string PostSource { get; set; }

        public DateTime DateCreated { get; set; }
    }
}

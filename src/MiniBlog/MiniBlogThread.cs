/*
 * Holds one mini-blog post as serializable plain properties; PopulateThreadFromIDataReader fills
 * it from a row, including ReplyCount, and the SQL provider's CreateThread sets ThreadID and
 * DateCreated after inserting it while leaving ReplyCount untouched.
 */
using System;

namespace DalroNia.MiniBlog
{
    /// <summary>
    /// 迷你博客
    /// </summary>
    [Serializable]
    public class MiniBlogThread
    {
        public int ThreadID { get; set; }

        /// <summary>
        /// 所属迷你博客的用户
        /// </summary>
        public int OwnerUserID { get; set; }

        /// <summary>
        /// 发表人
        /// </summary>
        public int UserID { get; set; }

        public string Author { get; set; }

        public string Body { get; set; }

        public DalroNia.Common.AuditingStatuses AuditingStatus { get; set; }

        public PostModes PostMode { get; set; }

        /// <summary>
        /// 发表来源（网页发表时为 IP 地址）
        /// </summary>
        public string PostSource { get; set; }

        public int ReplyCount { get; set; }

        public DateTime DateCreated { get; set; }
    }
}

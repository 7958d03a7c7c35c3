/*
 * Serializable comment on a blog post, extending ExtendedAttributes, with IDs for the post,
 * thread, parent, owner and commenter, plus its text and approval and auditing state. Owner loads
 * lazily from OwnerUserID through Users.GetUser on first access and is then kept on the instance.
 */
using System;
using DalroNia.Common;

namespace DalroNia.Blog
{
    /// <summary>
    /// 日志评论
    /// </summary>
    [Serializable]
    public class BlogComment : ExtendedAttributes
    {
        public int PostID { get; set; }

        public int ThreadID { get; set; }

        public int ParentID { get; set; }

        public int OwnerUserID { get; set; }

        public int UserID { get; set; }

        public string Author { get; set; }

        public string Subject { get; set; }

        public string Body { get; set; }

        public bool IsApproved { get; set; }

        public AuditingStatuses AuditingStatus { get; set; }

        public string TitleUrl { get; set; }

        public string UserHostAddress { get; set; }

        public DateTime PostDate { get; set; }

        private User owner = null;

        public User Owner
        {
            get
            {
                // A null lookup is not remembered and is retried on each access, and a later
                // change to OwnerUserID does not refresh an owner that is already loaded.
                if (owner == null) owner = Users.GetUser(OwnerUserID, false);
                return owner;
            }
        }
    }
}

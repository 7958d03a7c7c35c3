/*
 * Holds one gallery photo comment as a serializable data object. It carries the comment's ID and
 * reply link, the photo and its owner, author, text, approval and auditing state, and the sender's
 * IP and time. A website URL is kept in the extended attributes inherited from ExtendedAttributes.
 */
using System;

using DalroNia.Common;

namespace DalroNia.Gallery
{
    /// <summary>
    /// 照片评论
    /// </summary>
    [Serializable]
    public class PhotoComment : ExtendedAttributes
    {
        #region Private fields
        /// <summary>
        /// All IDs start at 0 until they are set by the caller or from storage.
        /// </summary>
        private int postID = 0;
        private int parentID = 0;
        private int threadID = 0;
        private int ownerUserID = 0;
        private int userID = 0;
        private string author = string.Empty;
        private string body = string.Empty;
        /// <summary>
        /// A new comment starts out approved and PreApproved, so a comment that needs review must
        /// have both overwritten before it is saved.
        /// </summary>
        private bool isApproved = true;
        private AuditingStatuses auditingStatus = AuditingStatuses.PreApproved;
        private string userHostAddress = string.Empty;
        /// <summary>
        /// Takes the local time when the object is constructed, not when it is saved; a comment
        /// loaded from storage needs this overwritten.
        /// </summary>
        private DateTime postDate = DateTime.Now;
        #endregion

        #region Properties

        /// <summary>
        /// 评论ID
        /// </summary>
        public int PostID
        {
            get { return postID; }
            set { postID = value; }
        }

        /// <summary>
        /// 回复的评论ID
        /// </summary>
        public int ParentID
        {
            get { return parentID; }
            set { parentID = value; }
        }

        /// <summary>
        /// 照片ID
        /// </summary>
        public int ThreadID
        {
            get { return threadID; }
            set { threadID = value; }
        }

        /// <summary>
        /// 相册主人
        /// </summary>
        public int OwnerUserID
        {
            get { return ownerUserID; }
            set { ownerUserID = value; }
        }

        /// <summary>
        /// 评论人, 匿名时为0
        /// </summary>
        public int UserID
        {
            get { return userID; }
            set { userID = value; }
        }

        public string Author
        {
            get { return author; }
            set { author = value; }
        }

        public string Body
        {
            get { return body; }
            set { body = value; }
        }

        /// <summary>
        /// 相册主人是否已批准
        /// </summary>
        public bool IsApproved
        {
            get { return isApproved; }
            set { isApproved = value; }
        }

        public AuditingStatuses AuditingStatus
        {
            get { return auditingStatus; }
            set { auditingStatus = value; }
        }

        public string UserHostAddress
        {
            get { return userHostAddress; }
            set { userHostAddress = value; }
        }

        public DateTime PostDate
        {
            get { return postDate; }
            set { postDate = value; }
        }

        /// <summary>
        /// 评论人的网址(存为扩展属性)
        /// </summary>
        public string TitleUrl
        {
            // Kept under the key "TitleUrl" in the inherited extended attributes rather than in
            // its own field, so reads and writes go through GetExtendedAttribute and
            // SetExtendedAttribute.
            get { return GetExtendedAttribute("TitleUrl"); }
            set { SetExtendedAttribute("TitleUrl", value); }
        }

        #endregion
    }
}

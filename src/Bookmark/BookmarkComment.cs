/*
 * Holds one comment on a bookmark as a plain data object with get/set properties.
 * BookmarkDataProvider fills it from a data reader row and takes it in CreateComment.
 */
using System;
using DalroNia.Common;

namespace DalroNia.Bookmark
{
    /// <summary>
    /// 书签评论
    /// </summary>
    public class BookmarkComment
    {
        #region Properties

        private int commentID;
        public int CommentID
        {
            get { return commentID; }
            set { commentID = value; }
        }

        private int bookmarkID;
        public int BookmarkID
        {
            get { return bookmarkID; }
            set { bookmarkID = value; }
        }

        private int userID;
        public int UserID
        {
            get { return userID; }
            set { userID = value; }
        }

        private string author;
        public string Author
        {
            get { return author; }
            set { author = value; }
        }

        /// <summary>
        /// Starts empty rather than null; PopulateBookmarkCommentFromIDataReader fills it from the
        /// Body column.
        /// </summary>
        private string comment = string.Empty;
        public string Comment
        {
            get { return comment; }
            set { comment = value; }
        }

        /// <summary>
        /// A new comment is Approved unless a caller or the reader population sets another status.
        /// </summary>
        private AuditingStatuses auditingStatus = AuditingStatuses.Approved;
        public AuditingStatuses AuditingStatus
        {
            get { return auditingStatus; }
            set { auditingStatus = value; }
        }

        private DateTime createDate;
        public DateTime CreateDate
        {
            get { return createDate; }
            set { createDate = value; }
        }

        /// <summary>
        /// Backer and dissenter counts start at zero; this class only stores them and does not
        /// tally votes itself.
        /// </summary>
        private int backerCount = 0;
        public int BackerCount
        {
            get { return backerCount; }
            set { backerCount = value; }
        }

        private int dissenterCount = 0;
        public int DissenterCount
        {
            get { return dissenterCount; }
            set { dissenterCount = value; }
        }

        /// <summary>
        /// PopulateBookmarkCommentFromIDataReader does not read this, so loaded comments keep the
        /// empty default.
        /// </summary>
        private string userHostAddress = string.Empty;
        public string UserHostAddress
        {
            get { return userHostAddress; }
            set { userHostAddress = value; }
        }

        #endregion

    }
}

/*
 * Represents one user's saved copy of a bookmark: the user's own title, body, category, rating and
 * visibility, plus an optional link to the shared Bookmark that holds the counters. Most
 * properties are plain fields with defaults for a new entry. Reading UserCategory or UserTags
 * calls into the category and tag managers, so those reads can reach the data store.
 */
using System;
using System.Collections.Generic;

using DalroNia.Club;
using DalroNia.Common;
using DalroNia.Application;

namespace DalroNia.Bookmark
{
    /// <summary>
    /// 用户书签
    /// </summary>
    public class UserBookmark
    {
        #region Properties

        private int userBookmarkID;
        public int UserBookmarkID
        {
            get { return userBookmarkID; }
            set { userBookmarkID = value; }
        }

        private int bookmarkID;
        public int BookmarkID
        {
            get { return bookmarkID; }
            set { bookmarkID = value; }
        }

        private string bookmarkUrl = "http://";
        public string BookmarkUrl
        {
            get { return bookmarkUrl; }
            set { bookmarkUrl = value; }
        }

        private string title = string.Empty;
        public string Title
        {
            get { return title; }
            set { title = value; }
        }

        private string thumbnailUrl = string.Empty;
        public string ThumbnailUrl
        {
            get { return thumbnailUrl; }
            set { thumbnailUrl = value; }
        }
		
        private string body = string.Empty;
        public string Body
        {
            get { return body; }
            set { body = value; }
        }

        private bool isPublic = true;
        public bool IsPublic
        {
            get { return isPublic; }
            set { isPublic = value; }
        }

        /// <summary>
        /// Has no initializer, so a new UserBookmark holds the enum's zero value, unlike
        /// BookmarkComment, which defaults to Approved.
        /// </summary>
        private AuditingStatuses auditingStatus;
        public AuditingStatuses AuditingStatus
        {
            get { return auditingStatus; }
            set { auditingStatus = value; }
        }

        private int userID;
        public int UserID
        {
            get { return userID; }
            set { userID = value; }
        }

        private string author = string.Empty;
        public string Author
        {
            get { return author; }
            set { author = value; }
        }

        private int rate = 0;
        public int Rate
        {
            get { return rate; }
            set { rate = value; }
        }

        /// <summary>
        /// Set to the local time when the object is built; loaded rows replace it with the stored
        /// DateCreated.
        /// </summary>
        private DateTime dateCreated = DateTime.Now;
        public DateTime DateCreated
        {
            get { return dateCreated; }
            set { dateCreated = value; }
        }

        private int userCategoryID;
        public int UserCategoryID
        {
            get { return userCategoryID; }
            set { userCategoryID = value; }
        }

        private string userHostAddress = string.Empty;
        public string UserHostAddress
        {
            get { return userHostAddress; }
            set { userHostAddress = value; }
        }

        /// <summary>
        /// Stays null unless the reader population reads all counter columns without error or a
        /// caller assigns a value.
        /// </summary>
        private Bookmark bookmark = null;
        public Bookmark Bookmark
        {
            get { return bookmark; }
            set { bookmark = value; }
        }

        public UserCategory UserCategory
        {
            get
            {
                // Only a positive ID triggers a lookup; 0 or a negative ID gives null. The
                // category is fetched again on every read and is not stored here.
                if (UserCategoryID > 0)
                    return UserBookmarkCategoryManager.Instance().GetUserCategory(UserCategoryID);
                return null;
            }
        }

        private List<UserTag> userTags = null;
        public List<UserTag> UserTags
        {
            get
            {
                // Loaded on the first read and then kept, so later tag changes made elsewhere are
                // not seen; setting the property to null forces a reload on the next read.
                if (userTags == null)
                    userTags = UserBookmarkTagManager.Instance().GetUserTagsOfItem(UserBookmarkID);
                return userTags;
            }
            set { userTags = value; }
        }

        #endregion

    }
}

/*
 * Defines the storage contract for bookmarks, per-user bookmarks, comments and votes, and builds
 * one shared concrete provider when the type initializes. The static constructor looks up the
 * provider entry named by BookmarkDataProviderName in the PRIBENIXConfig provider list and creates
 * it through DataProviders.CreateInstance; Instance then hands that object back. The static
 * Populate methods map the current row of an IDataReader onto the entity classes by column name,
 * so concrete providers can share the mapping once they have called Read.
 */
using System;
using System.Collections.Generic;
using System.Data;
using DalroNia.Common;
using DalroNia.Configuration;

namespace DalroNia.Bookmark
{
    /// <summary>
    /// 书签数据提供器
    /// </summary>
    public abstract class BookmarkDataProvider
    {
        #region DataProviderName

        /// <summary>
        /// DataProviderName of BookmarkDataProvider
        /// </summary>
        public static readonly string BookmarkDataProviderName = "BookmarkDataProvider";

        #endregion

        #region Create Default Provider

        /// <summary>
        /// Set once by the static constructor. It stays null if the created object is not a
        /// BookmarkDataProvider, because the cast uses as.
        /// </summary>
        private static BookmarkDataProvider _defaultInstance = null;

        /// <summary>
        /// Static constructor, use to init BookmarkDataProvider from provider config
        /// </summary>
        static BookmarkDataProvider()
        { 
            // Runs before the first access to any static member, so the provider is built before
            // Instance can return it.
            CreateDefaultArticleFavoriteProvider();
        }

        /// <summary>
        /// Get the default BookmarkDataProvider instance
        /// </summary>
        /// <returns>BookmarkDataProvider</returns>
        public static BookmarkDataProvider Instance()
        {
            // No lazy creation here; callers get whatever the static constructor stored, possibly
            // null.
            return _defaultInstance;
        }

        /// <summary>
        /// Create BookmarkDataProvider from ConfigurationManager config
        /// </summary>
        private static void CreateDefaultArticleFavoriteProvider()
        {
            PRIBENIXConfig config = PRIBENIXConfig.Instance();
            // The entry is found by the name constant, and its contents decide which concrete
            // class gets created.
            Provider pd = config.Providers[BookmarkDataProviderName];
            // The as cast gives null instead of throwing when the created object has another type.
            _defaultInstance = DataProviders.CreateInstance(pd) as BookmarkDataProvider;
        }

        #endregion

        #region Abstract Methods

        /// <summary>
        /// CreateUserBookmark
        /// </summary>
        public abstract void CreateUserBookmark(UserBookmark userBookmark, int siteCategoryID, string comment, out bool createBookmark);

        /// <summary>
        /// UpdateUserBookmark
        /// </summary>
        public abstract void UpdateUserBookmark(UserBookmark userBookmark, int siteCategoryID, out bool updatedBookmark);

        /// <summary>
        /// DeleteUserBookmark
        /// </summary>
        public abstract void DeleteUserBookmark(int userBookmarkID, out bool deletedBookmark);

        /// <summary>
        /// UpdateBookmark
        /// </summary>
        public abstract void UpdateBookmark(Bookmark bookmark);

        /// <summary>
        /// DeleteBookmark
        /// </summary>
        public abstract void DeleteBookmark(int bookmarkID);

        /// <summary>
        /// UpdateUserBookmarkAuditingStatuses
        /// </summary>
        public abstract void UpdateUserBookmarkAuditingStatuses(List<int> userBookmarkIDs, AuditingStatuses auditingStatus);

        /// <summary>
        /// UpdateBookmarkAuditingStatuses
        /// </summary>
        public abstract void UpdateBookmarkAuditingStatuses(List<int> bookmarkIDs, AuditingStatuses auditingStatus);

        /// <summary>
        /// UpdateBookmarkCommentAuditingStatuses
        /// </summary>
        public abstract void UpdateBookmarkCommentAuditingStatuses(List<int> commentIDs, AuditingStatuses auditingStatus);
        
        /// <summary>
        /// UpdateBookmarkSiteCategories
        /// </summary>
        public abstract void UpdateBookmarkSiteCategories(int fromSiteCategoryID, int toSiteCategoryID);

        /// <summary>
        /// UpdateBookmarkSiteCategories
        /// </summary>
        public abstract void UpdateBookmarkSiteCategories(List<int> bookmarkIDs, int siteCategoryID); 
        
        /// <summary>
        /// UrlIsExist
        /// </summary>
        public abstract bool UrlIsExist(string bookmarkUrl, int userID);

        /// <summary>
        /// CreateComment
        /// </summary>
        public abstract void CreateComment(BookmarkComment comment);

        /// <summary>
        /// DeleteComment
        /// </summary>
        public abstract void DeleteComment(int commentID, int bookmarkID);

        /// <summary>
        /// Vote
        /// </summary>
        public abstract void Vote(BookmarkVote vote);

        /// <summary>
        /// GetBookmark
        /// </summary>
        public abstract Bookmark GetBookmark(int bookmarkID, bool includeTags);

        /// <summary>
        /// GetUserBookmark
        /// </summary>
        public abstract UserBookmark GetUserBookmark(int userBookmarkID, bool includeTags);

        /// <summary>
        /// GetBookmarks
        /// </summary>
        public abstract PagingDataSet<Bookmark> GetBookmarks(BookmarkQuery query);

        /// <summary>
        /// GetBookmarkComment
        /// </summary>
        public abstract BookmarkComment GetBookmarkComment(int commentID);

        /// <summary>
        /// GetBookmarkComments
        /// </summary>
        public abstract PagingDataSet<BookmarkComment> GetBookmarkComments(BookmarkCommentQuery query);

        /// <summary>
        /// GetBookmarkVotes
        /// </summary>
        public abstract PagingDataSet<BookmarkVote> GetBookmarkVotes(BookmarkVoteQuery query);
        
        /// <summary>
        /// GetUserBookmarks
        /// </summary>
        public abstract PagingDataSet<UserBookmark> GetUserBookmarks(UserBookmarkQuery query);

        /// <summary>
        /// DeleteUser
        /// </summary>
        public abstract void DeleteUser(int userID);

        /// <summary>
        /// DeleteUserAndReassignContent
        /// </summary>
        public abstract void DeleteUserAndReassignContent(int userID, string reassignUserName);


        /// <summary>
        /// Takes queued counter values keyed by an int; how they are written is left to the
        /// concrete provider.
        /// </summary>
        public abstract void SaveBookmarkCounterQueue(Dictionary<int, CountObject> countObjects);

        #endregion

        #region Public PopulateFromIDateReader Methods

        /// <summary>
        /// Reads the current row only, so the caller must already have called Read. Every column
        /// named here must exist. Convert throws on a database null for the int, bool and DateTime
        /// fields, while Convert.ToString turns DBNull into an empty string.
        /// </summary>
        public static Bookmark PopulateBookmarkFromIDataReader(IDataReader dr)
        {
            Bookmark bookmark = new Bookmark();
            bookmark.BookmarkID = Convert.ToInt32(dr["BookmarkID"]);
            bookmark.BookmarkUrl = Convert.ToString(dr["BookmarkUrl"]);
            bookmark.Title = Convert.ToString(dr["Title"]);
            bookmark.ThumbnailUrl = Convert.ToString(dr["ThumbnailUrl"]);
            bookmark.Body = Convert.ToString(dr["Body"]);
            bookmark.IsPublic = Convert.ToBoolean(dr["IsPublic"]);
            // The stored integer is cast straight to the enum, so a number with no named member
            // still passes through as that number.
            bookmark.AuditingStatus = (AuditingStatuses)Convert.ToInt32(dr["AuditingStatus"]);
            bookmark.SiteCategoryID = Convert.ToInt32(dr["SiteCategoryID"]);
            bookmark.UserID = Convert.ToInt32(dr["UserID"]);
            bookmark.Author = Convert.ToString(dr["Author"]);
            bookmark.DateCreated = Convert.ToDateTime(dr["DateCreated"]);
            // The counters are copied as stored; nothing is computed here.
            bookmark.UserCount = Convert.ToInt32(dr["UserCount"]);
            bookmark.HitTimes = Convert.ToInt32(dr["HitTimes"]);
            bookmark.DayHitTimes = Convert.ToInt32(dr["DayHitTimes"]);
            bookmark.WeekHitTimes = Convert.ToInt32(dr["WeekHitTimes"]);
            bookmark.CommentCount = Convert.ToInt32(dr["CommentCount"]);
            bookmark.BackerCount = Convert.ToInt32(dr["BackerCount"]);
            bookmark.DissenterCount = Convert.ToInt32(dr["DissenterCount"]);
            return bookmark;
        }

        /// <summary>
        /// Fills the user's own copy of the bookmark from the row, then tries to attach a partial
        /// shared Bookmark that holds only counters and the site category.
        /// </summary>
        public static UserBookmark PopulateUserBookmarkFromIDataReader(IDataReader dr)
        {
            UserBookmark userBookmark = new UserBookmark();
            userBookmark.UserBookmarkID = Convert.ToInt32(dr["UserBookmarkID"]);
            userBookmark.BookmarkID = Convert.ToInt32(dr["BookmarkID"]);
            userBookmark.BookmarkUrl = Convert.ToString(dr["BookmarkUrl"]);
            userBookmark.UserID = Convert.ToInt32(dr["UserID"]);
            userBookmark.Author = Convert.ToString(dr["Author"]);
            userBookmark.Title = Convert.ToString(dr["Title"]);
            userBookmark.ThumbnailUrl = Convert.ToString(dr["ThumbnailUrl"]);
            userBookmark.Body = Convert.ToString(dr["Body"]);
            userBookmark.UserCategoryID = Convert.ToInt32(dr["UserCategoryID"]);
            userBookmark.IsPublic = Convert.ToBoolean(dr["IsPublic"]);
            userBookmark.AuditingStatus = (AuditingStatuses)Convert.ToInt32(dr["AuditingStatus"]);
            userBookmark.Rate = Convert.ToInt32(dr["Rate"]);
            userBookmark.DateCreated = Convert.ToDateTime(dr["DateCreated"]);

            // If any counter column is missing or cannot be converted, the exception is swallowed
            // and userBookmark.Bookmark stays null, so callers must check it before use.
            try
            {
                // Only these eight properties are set; the ID, URL, title and the other Bookmark
                // properties are not filled, so this is not a complete Bookmark.
                Bookmark bookmark = new Bookmark();
                bookmark.UserCount = Convert.ToInt32(dr["UserCount"]);
                bookmark.HitTimes = Convert.ToInt32(dr["HitTimes"]);
                bookmark.DayHitTimes = Convert.ToInt32(dr["DayHitTimes"]);
                bookmark.WeekHitTimes = Convert.ToInt32(dr["WeekHitTimes"]);
                bookmark.CommentCount = Convert.ToInt32(dr["CommentCount"]);
                bookmark.BackerCount = Convert.ToInt32(dr["BackerCount"]);
                bookmark.DissenterCount = Convert.ToInt32(dr["DissenterCount"]);
                bookmark.SiteCategoryID = Convert.ToInt32(dr["SiteCategoryID"]);

                // Attached only after all eight reads succeed, so a failure partway through leaves
                // no half-filled Bookmark on the user bookmark.
                userBookmark.Bookmark = bookmark;
            }
            catch
            { }

            return userBookmark;
        }

        /// <summary>
        /// The comment text comes from the Body column and the creation time from DateCreated;
        /// UserHostAddress is not read.
        /// </summary>
        public static BookmarkComment PopulateBookmarkCommentFromIDataReader(IDataReader dr)
        {
            BookmarkComment item = new BookmarkComment();
            item.CommentID = Convert.ToInt32(dr["CommentID"]);
            item.BookmarkID = Convert.ToInt32(dr["BookmarkID"]);
            item.UserID = Convert.ToInt32(dr["UserID"]);
            item.Author = Convert.ToString(dr["Author"]);
            item.Comment = Convert.ToString(dr["Body"]);
            item.CreateDate = Convert.ToDateTime(dr["DateCreated"]);
            item.BackerCount = Convert.ToInt32(dr["BackerCount"]);
            item.DissenterCount = Convert.ToInt32(dr["DissenterCount"]);
            item.AuditingStatus = (AuditingStatuses)Convert.ToInt32(dr["AuditingStatus"]);

            return item;
        }

        /// <summary>
        /// Maps one vote row under the same current-row and non-null column rules as the other
        /// Populate methods.
        /// </summary>
        public static BookmarkVote PopulateBookmarkVoteFromIDataReader(IDataReader dr)
        {
            BookmarkVote item = new BookmarkVote();
            item.VoteID = Convert.ToInt32(dr["VoteID"]);
            item.BookmarkID = Convert.ToInt32(dr["BookmarkID"]);
            item.UserID = Convert.ToInt32(dr["UserID"]);
            item.Author = Convert.ToString(dr["Author"]);
            item.IsBacker = Convert.ToBoolean(dr["IsBacker"]);
            item.CreateDate = Convert.ToDateTime(dr["DateCreated"]);

            return item;
        }

        #endregion

    }

}

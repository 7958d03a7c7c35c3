/*
 * Static service over user bookmarks, shared bookmarks, comments, votes and user cleanup. It
 * stores data through the BookmarkDataProvider instance and notifies BookmarkEventManager. Most
 * writes raise a before-event, call the provider, then raise after-events. After-events for the
 * shared bookmark fire only when the provider reports, through an out flag, that the shared
 * bookmark itself was created, updated or deleted. Reads pass straight through to the provider.
 */
using System.Collections.Generic;

using DalroNia.Common;
using DalroNia.Utils;

namespace DalroNia.Bookmark
{
    /// <summary>
    /// 网摘业务逻辑（静态门面）：审核状态 → 事件（之前）→ 数据提供者 → 事件（之后）
    /// </summary>
    public static class Bookmarks
    {
        #region UserBookmark

        /// <summary>
        /// 创建用户书签（同一网址的书签不存在时同时创建书签）
        /// </summary>
        public static void CreateUserBookmark(UserBookmark userBookmark, int siteCategoryID, string comment)
        {
            // A status of 0 means unset, so a new user bookmark defaults to Approved before any
            // handler sees it.
            if (userBookmark.AuditingStatus == 0)
                userBookmark.AuditingStatus = AuditingStatuses.Approved;

            BookmarkEventManager.Instance().ExecuteBeforUserBookmarkChangeEvents(userBookmark, ObjectState.Create);

            bool createdBookmark;
            // A null comment is sent as an empty string. createdBookmark reports whether a new
            // shared bookmark row was also made for the URL.
            BookmarkDataProvider.Instance().CreateUserBookmark(userBookmark, siteCategoryID, comment ?? string.Empty, out createdBookmark);

            // After-events fire only once the provider has set a positive ID. Otherwise the
            // before-event has already run but no after-event follows.
            if (userBookmark.UserBookmarkID > 0)
            {
                BookmarkEventManager.Instance().ExecuteAfterUserBookmarkChangeEvents(userBookmark, ObjectState.Create);
                // The shared bookmark is reloaded from the store, so handlers receive the stored
                // row rather than anything built locally.
                if (createdBookmark)
                    BookmarkEventManager.Instance().ExecuteAfterBookmarkChangeEvents(GetBookmark(userBookmark.BookmarkID, false), ObjectState.Create);
            }
        }

        /// <summary>
        /// 更新用户书签
        /// </summary>
        public static void UpdateUserBookmark(UserBookmark userBookmark, int siteCategoryID)
        {
            BookmarkEventManager.Instance().ExecuteBeforUserBookmarkChangeEvents(userBookmark, ObjectState.Update);

            bool updatedBookmark;
            // Unlike create, there is no ID check here: the user-bookmark after-event fires
            // whenever the provider returns.
            BookmarkDataProvider.Instance().UpdateUserBookmark(userBookmark, siteCategoryID, out updatedBookmark);

            BookmarkEventManager.Instance().ExecuteAfterUserBookmarkChangeEvents(userBookmark, ObjectState.Update);
            if (updatedBookmark)
                BookmarkEventManager.Instance().ExecuteAfterBookmarkChangeEvents(GetBookmark(userBookmark.BookmarkID, false), ObjectState.Update);
        }

        /// <summary>
        /// 删除用户的书签（最后一个收藏者删除时书签也被删除）
        /// </summary>
        public static void DeleteUserBookmark(int userID, int userBookmarkID)
        {
            // The bookmark is loaded first to check ownership. If it is missing or belongs to
            // another user, the method returns silently and no events are raised.
            UserBookmark userBookmark = GetUserBookmark(userBookmarkID, false);
            if (userBookmark == null || userBookmark.UserID != userID)
                return;

            BookmarkEventManager.Instance().ExecuteBeforUserBookmarkChangeEvents(userBookmark, ObjectState.Delete);

            bool deletedBookmark;
            BookmarkDataProvider.Instance().DeleteUserBookmark(userBookmarkID, out deletedBookmark);

            BookmarkEventManager.Instance().ExecuteAfterUserBookmarkChangeEvents(userBookmark, ObjectState.Delete);
            // The shared bookmark has already been removed, so the event gets one built from the
            // user bookmark's data rather than a fetched one.
            if (deletedBookmark)
                BookmarkEventManager.Instance().ExecuteAfterBookmarkChangeEvents(new Bookmark(userBookmark), ObjectState.Delete);
        }

        /// <summary>
        /// 获取用户书签
        /// </summary>
        public static UserBookmark GetUserBookmark(int userBookmarkID, bool includeTags)
        {
            return BookmarkDataProvider.Instance().GetUserBookmark(userBookmarkID, includeTags);
        }

        /// <summary>
        /// 获取用户书签集合
        /// </summary>
        public static PagingDataSet<UserBookmark> GetUserBookmarks(UserBookmarkQuery query)
        {
            return BookmarkDataProvider.Instance().GetUserBookmarks(query);
        }

        /// <summary>
        /// 用户是否已收藏该网址
        /// </summary>
        public static bool UrlIsExist(string bookmarkUrl, int userID)
        {
            return BookmarkDataProvider.Instance().UrlIsExist(bookmarkUrl, userID);
        }

        #endregion

        #region Bookmark

        /// <summary>
        /// 获取书签
        /// </summary>
        public static Bookmark GetBookmark(int bookmarkID, bool includeTags)
        {
            return BookmarkDataProvider.Instance().GetBookmark(bookmarkID, includeTags);
        }

        /// <summary>
        /// 获取书签集合
        /// </summary>
        public static PagingDataSet<Bookmark> GetBookmarks(BookmarkQuery query)
        {
            return BookmarkDataProvider.Instance().GetBookmarks(query);
        }

        /// <summary>
        /// 更新书签
        /// </summary>
        public static void UpdateBookmark(Bookmark bookmark)
        {
            BookmarkDataProvider.Instance().UpdateBookmark(bookmark);
            BookmarkEventManager.Instance().ExecuteAfterBookmarkChangeEvents(bookmark, ObjectState.Update);
        }

        /// <summary>
        /// 删除书签（连同所有用户的收藏、评论和投票）
        /// </summary>
        public static void DeleteBookmark(int bookmarkID)
        {
            // Fetched before deleting so the after-event still has an object to pass. An unknown
            // ID returns without deleting anything.
            Bookmark bookmark = GetBookmark(bookmarkID, false);
            if (bookmark == null)
                return;

            BookmarkDataProvider.Instance().DeleteBookmark(bookmarkID);
            BookmarkEventManager.Instance().ExecuteAfterBookmarkChangeEvents(bookmark, ObjectState.Delete);
        }

        /// <summary>
        /// 批量更新书签的审核状态
        /// </summary>
        public static void UpdateBookmarkAuditingStatuses(List<int> bookmarkIDs, AuditingStatuses auditingStatus)
        {
            // The statuses are written in one call, and then each ID is reloaded to raise its
            // update event. IDs that no longer resolve are skipped.
            BookmarkDataProvider.Instance().UpdateBookmarkAuditingStatuses(bookmarkIDs, auditingStatus);
            foreach (int bookmarkID in bookmarkIDs)
            {
                Bookmark bookmark = GetBookmark(bookmarkID, false);
                if (bookmark != null)
                    BookmarkEventManager.Instance().ExecuteAfterBookmarkChangeEvents(bookmark, ObjectState.Update);
            }
        }

        /// <summary>
        /// 把一个站点类别的书签转移到另一个站点类别（类别合并时）
        /// </summary>
        public static void UpdateBookmarkSiteCategories(int fromSiteCategoryID, int toSiteCategoryID)
        {
            // Category moves raise no events.
            BookmarkDataProvider.Instance().UpdateBookmarkSiteCategories(fromSiteCategoryID, toSiteCategoryID);
        }

        /// <summary>
        /// 批量设置书签的站点类别
        /// </summary>
        public static void UpdateBookmarkSiteCategories(List<int> bookmarkIDs, int siteCategoryID)
        {
            BookmarkDataProvider.Instance().UpdateBookmarkSiteCategories(bookmarkIDs, siteCategoryID);
        }

        #endregion

        #region Comment

        /// <summary>
        /// 创建评论
        /// </summary>
        public static void CreateComment(BookmarkComment comment)
        {
            // An empty or null comment throws before any event fires or data is written.
            if (string.IsNullOrEmpty(comment.Comment))
                throw new PRIBENIXException(ExceptionType.DataIsInvalid, "评论内容不能为空");

            // The current request's IP address always overwrites any address the caller set.
            comment.UserHostAddress = WebUtils.IPAddress;

            BookmarkEventManager.Instance().ExecuteBeforBookmarkCommentChangeEvents(comment, ObjectState.Create);

            BookmarkDataProvider.Instance().CreateComment(comment);

            // The after-event is raised only when the provider has assigned a positive comment ID.
            if (comment.CommentID > 0)
                BookmarkEventManager.Instance().ExecuteAfterBookmarkCommentChangeEvents(comment, ObjectState.Create);
        }

        /// <summary>
        /// 删除评论
        /// </summary>
        public static void DeleteComment(int commentID, int bookmarkID)
        {
            // The comment is read before deletion for the event. The delete runs even if the
            // comment is not found, but the event is raised only for a found comment.
            BookmarkComment comment = GetBookmarkComment(commentID);

            BookmarkDataProvider.Instance().DeleteComment(commentID, bookmarkID);

            if (comment != null)
                BookmarkEventManager.Instance().ExecuteAfterBookmarkCommentChangeEvents(comment, ObjectState.Delete);
        }

        /// <summary>
        /// 获取评论
        /// </summary>
        public static BookmarkComment GetBookmarkComment(int commentID)
        {
            return BookmarkDataProvider.Instance().GetBookmarkComment(commentID);
        }

        /// <summary>
        /// 获取评论集合
        /// </summary>
        public static PagingDataSet<BookmarkComment> GetBookmarkComments(BookmarkCommentQuery query)
        {
            return BookmarkDataProvider.Instance().GetBookmarkComments(query);
        }

        /// <summary>
        /// 批量更新评论的审核状态
        /// </summary>
        public static void UpdateBookmarkCommentAuditingStatuses(List<int> commentIDs, AuditingStatuses auditingStatus)
        {
            // Raises no events, unlike the bookmark status update above.
            BookmarkDataProvider.Instance().UpdateBookmarkCommentAuditingStatuses(commentIDs, auditingStatus);
        }

        #endregion

        #region Vote

        /// <summary>
        /// 投票（支持或反对）
        /// </summary>
        public static void Vote(BookmarkVote vote)
        {
            // Votes have no before-event: the vote is stored first, then the vote handlers run.
            BookmarkDataProvider.Instance().Vote(vote);
            BookmarkEventManager.Instance().ExecuteVoteBookmarkEvents(vote);
        }

        /// <summary>
        /// 获取投票集合
        /// </summary>
        public static PagingDataSet<BookmarkVote> GetBookmarkVotes(BookmarkVoteQuery query)
        {
            return BookmarkDataProvider.Instance().GetBookmarkVotes(query);
        }

        #endregion

        #region User

        /// <summary>
        /// 删除用户时删除其全部书签
        /// </summary>
        public static void DeleteUser(int userID)
        {
            // Removes the user's bookmark data without raising any bookmark events.
            BookmarkDataProvider.Instance().DeleteUser(userID);
        }

        /// <summary>
        /// 删除用户时把其书签转给另一用户
        /// </summary>
        public static void DeleteUserAndReassignContent(int userID, string reassignUserName)
        {
            BookmarkDataProvider.Instance().DeleteUserAndReassignContent(userID, reassignUserName);
        }

        #endregion
    }
}

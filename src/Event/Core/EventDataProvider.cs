/*
 * Declares the data access contract for events, members, photos, photo comments and posts.
 * Instance() creates the concrete provider once, from the provider settings registered as
 * "EventDataProvider". It uses double-checked locking so only one thread builds it. The list
 * queries return BlockPagingID results rather than entities, and the update methods take lists of
 * IDs so many items can change status in one call.
 */
using System;
using System.Collections.Generic;
using DalroNia.Common;
using DalroNia.Configuration;

namespace DalroNia.Event
{
    /// <summary>
    /// 活动数据访问提供程序
    /// </summary>
    public abstract class EventDataProvider
    {
        /// <summary>
        /// 提供程序名称
        /// </summary>
        public static readonly string EventDataProviderName = "EventDataProvider";
        /// <summary>
        /// Set once by Instance() and then reused for every later call.
        /// </summary>
        private static EventDataProvider _defaultInstance = null;
        private static readonly object sync = new object();

        /// <summary>
        /// 获取实例
        /// </summary>
        public static EventDataProvider Instance()
        {
            // The first check avoids taking the lock once the provider exists. The second check
            // inside the lock stops two threads that both saw null from each creating one.
            if (_defaultInstance == null)
            {
                lock (sync)
                {
                    // The as-cast yields null if the configured type is not an EventDataProvider.
                    // The field then stays null and the next call tries to create it again.
                    if (_defaultInstance == null)
                        _defaultInstance = DataProviders.CreateInstance(PRIBENIXConfig.Instance().Providers[EventDataProviderName]) as EventDataProvider;
                }
            }
            return _defaultInstance;
        }

        #region 活动

        public abstract EventThread GetEvent(int eventID);
        public abstract BlockPagingID GetEventThreadIDsForSearch(EventThreadFullQuery query, int pageSize, int pageIndex);
        public abstract BlockPagingID GetEventThreadIDsForClub(int clubID, AuditingStatusesForDisplay? auditingStatusForDisplay, EventStatuses? eventStatus, int maxRecords, int pageSize, int pageIndex);
        /// <summary>
        /// Sets one auditing status on every ID in the list in a single call.
        /// </summary>
        public abstract void UpdateEventAuditingStatus(List<int> eventIDs, AuditingStatuses auditingStatus);
        public abstract void DeleteEvent(int eventID);
        /// <summary>
        /// Takes a source and a target site category ID, for callers that move events between
        /// categories.
        /// </summary>
        public abstract void UpdateEventSiteCategories(int fromSiteCategoryID, int toSiteCategoryID);
        public abstract Dictionary<EventManageableCounts, int> GetManageableCounts();

        #endregion

        #region 成员

        public abstract EventMember GetEventMember(int userID, int eventID);

        #endregion

        #region 照片

        public abstract void CreateEventPhoto(EventPhoto photo);
        public abstract EventPhoto GetEventPhoto(int attachmentID);
        public abstract BlockPagingID GetEventPhotosForAdmin(int userID, string keywords, AuditingStatusesForDisplay? auditingStatusForDisplay, int maxRecords, int pageSize, int pageIndex);
        public abstract void UpdateEventPhotoAuditingStatus(List<int> attachmentIDs, AuditingStatuses auditingStatus);
        public abstract void DeleteEventPhoto(int attachmentID);

        #endregion

        #region 照片评论

        /// <summary>
        /// A single method covers both create and update; the action argument chooses which.
        /// </summary>
        public abstract void CreateUpdateEventPhotoComment(EventPhotoComment photoComment, DataProviderAction action);
        public abstract void UpdateEventPhotoCommentAuditingStatus(List<int> commentIDs, AuditingStatuses auditingStatus);
        /// <summary>
        /// Takes the photo's attachment ID as well as the comment ID.
        /// </summary>
        public abstract void DeleteEventPhotoComment(int commentID, int attachmentID);
        public abstract EventPhotoComment GetEventPhotoComment(int commentID);
        public abstract BlockPagingID GetEventPhotoCommentIDs(int attachmentID, AuditingStatusesForDisplay? auditingStatusForDisplay, int maxRecords, int pageSize, int pageIndex);
        public abstract BlockPagingID GetEventPhotoCommentsForAdmin(int userID, string keywords, AuditingStatusesForDisplay? auditingStatusForDisplay, int maxRecords, int pageSize, int pageIndex);

        #endregion

        #region 留言

        public abstract EventPost GetEventPost(int postID);
        public abstract BlockPagingID GetEventPostsForAdmin(int userID, string keywords, AuditingStatusesForDisplay? auditingStatusForDisplay, int maxRecords, int pageSize, int pageIndex);
        public abstract void UpdateEventPostAuditingStatus(List<int> postIDs, AuditingStatuses auditingStatus);
        public abstract void DeleteEventPost(int postID);

        #endregion
    }
}

/*
 * Handles photo comments attached to event attachments: creating, editing, changing audit status,
 * deleting and reading them. It ties together the audit rules, EventDataProvider persistence,
 * CacheRepository and the notifications in EventEvents. Writes follow a fixed order: before-change
 * notification, provider write, cache refresh, after-change notification, then a point-change
 * notification when the audit result affects points. Single comments are cached by comment ID, and
 * each attachment's ordered comment IDs are cached as a BlockPagingID. Paged reads slice that ID
 * list and resolve each ID through the per-comment cache.
 */
using System.Collections.Generic;
using DalroNia.Caching;
using DalroNia.Common;
using DalroNia.Configuration;
using DalroNia.Utils;

namespace DalroNia.Event
{
    public class EventPhotoComments
    {
        /// <summary>
        /// The audit check runs before anything is saved, because the status it sets is persisted
        /// and also decides whether a point increment follows. Only a comment that passes at once
        /// earns points here.
        /// </summary>
        public static void CreateEventPhotoComment(EventPhotoComment photoComment)
        {
            //赋值属性UserHostAddress
            photoComment.UserHostAddress = WebUtils.IPAddress;

            //设置AuditingStatus属性
            UserPointDirection? userPointDirection = null;
            // Creation uses the Stricter degree, while edits use Strictest. A comment that needs
            // auditing starts as New and gets no point change until it is audited.
            if (Auditings.NeedAuditing(photoComment.UserID, AuditingItemKeys.Instance().EventPhotoComment(), AuditingStrictDegrees.Stricter))
            {
                photoComment.AuditingStatus = AuditingStatuses.New;
            }
            else
            {
                photoComment.AuditingStatus = AuditingStatuses.PassAudit;
                userPointDirection = UserPointDirection.Increment;
            }

            //发起事件
            EventEvents.BeforeEventPhotoCommentChange(photoComment, ObjectState.Create);

            //执行数据持久化
            EventDataProvider eventProvider = EventDataProvider.Instance();
            // The provider is expected to assign CommentID during the create. The cache steps
            // below key on that ID and insert it into the attachment's list.
            eventProvider.CreateUpdateEventPhotoComment(photoComment, DataProviderAction.Create);

            //更新BlockPagingID缓存
            if (Auditings.IsInAllowScope(photoComment.AuditingStatus, ApplicationIDs.Instance().Event()))
            {
                // Only comments in the application's allowed audit scope are added to the
                // attachment's cached ID list, so hidden comments do not appear in public pages.
                string cacheKeyPagingID = GetCacheKey_EventPhotoCommentIDs(photoComment.AttachmentID);
                BlockPagingID blockPagingID = CacheRepository.Get(cacheKeyPagingID, true) as BlockPagingID;
                // When the list is already cached, the new ID is put at the front so the first
                // page shows the newest comment without reloading the list.
                if (blockPagingID != null)
                    blockPagingID.InsertIntoFirst(photoComment.CommentID);
                CacheRepository.AddOrReplace(cacheKeyPagingID, blockPagingID, CachingExpirationTypes.RelativelyStable);
            }

            // The comment object goes straight into the per-comment cache, so the list lookups
            // that follow do not need a database read.
            CacheRepository.Add(GetCacheKey_EventPhotoComment(photoComment.CommentID), photoComment, CachingExpirationTypes.UserObject);

            //发起事件
            EventEvents.AfterEventPhotoCommentChange(photoComment, ObjectState.Create);
            // The point notification comes last, after the after-change notification, and is sent
            // only when the audit check set a direction.
            if (userPointDirection != null)
                EventEvents.AfterPointChangeOfEventPhotoComment(photoComment, ObjectState.Create, (UserPointDirection)userPointDirection);
        }

        /// <summary>
        /// An edit can only move a comment from PassAudit back to WaitingAudit. Comments in any
        /// other status keep it. Edits raise no point notifications.
        /// </summary>
        public static void UpdateEventPhotoComment(EventPhotoComment photoComment)
        {
            //设置AuditingStatus属性

            if (photoComment.AuditingStatus == AuditingStatuses.PassAudit &&
                Auditings.NeedAuditing(photoComment.UserID, AuditingItemKeys.Instance().EventPhotoComment(), AuditingStrictDegrees.Strictest))
            {
                photoComment.AuditingStatus = AuditingStatuses.WaitingAudit;
            }

            //发起事件
            EventEvents.BeforeEventPhotoCommentChange(photoComment, ObjectState.Update);

            //执行数据持久化
            EventDataProvider eventProvider = EventDataProvider.Instance();
            eventProvider.CreateUpdateEventPhotoComment(photoComment, DataProviderAction.Modify);

            // AddOrReplace overwrites the cached copy, so the edited body and status become
            // visible at once.
            CacheRepository.AddOrReplace(GetCacheKey_EventPhotoComment(photoComment.CommentID), photoComment, CachingExpirationTypes.UserObject);

            //发起事件
            EventEvents.AfterEventPhotoCommentChange(photoComment, ObjectState.Update);
        }

        /// <summary>
        /// Changes the audit status of many comments. Point notifications must be worked out from
        /// each comment's old status, so the first loop runs before the provider overwrites those
        /// statuses.
        /// </summary>
        public static void UpdateEventPhotoCommentAuditingStatus(List<int> commentIDs, AuditingStatuses auditingStatus)
        {
            foreach (int commentID in commentIDs)
            {
                // This is a real-time read, so the old status used for the point decision comes
                // from the freshest cached or database copy.
                EventPhotoComment photoComment = GetEventPhotoComment(commentID, true);
                if (photoComment != null)
                {
                    //发起事件
                    UserPointDirection? userPointDirection = Auditings.ResolvePointChangeStatus(photoComment.AuditingStatus, auditingStatus);
                    // A null from ResolvePointChangeStatus means the move between these two
                    // statuses brings no point change, so no notification is sent.
                    if (userPointDirection != null)
                        EventEvents.AfterPointChangeOfEventPhotoComment(photoComment, ObjectState.Update, (UserPointDirection)userPointDirection);
                }
            }

            EventDataProvider eventProvider = EventDataProvider.Instance();
            // One provider call writes the new status for every ID in the list.
            eventProvider.UpdateEventPhotoCommentAuditingStatus(commentIDs, auditingStatus);

            foreach (int commentID in commentIDs)
            {
                // The comments are read again after the write, and the cached objects then get the
                // new status. IDs with no comment are skipped.
                EventPhotoComment photoComment = GetEventPhotoComment(commentID, true);
                if (photoComment != null)
                {
                    //更新当前photoComment对象的审核状态
                    photoComment.AuditingStatus = auditingStatus;
                    CacheRepository.AddOrReplace(GetCacheKey_EventPhotoComment(photoComment.CommentID), photoComment, CachingExpirationTypes.UserObject);
                }
            }
        }

        /// <summary>
        /// An unknown or already deleted comment makes this return early, without raising any
        /// notification.
        /// </summary>
        public static void DeleteEventPhotoComment(int commentID)
        {
            //获取photoComment对象
            EventPhotoComment photoComment = GetEventPhotoComment(commentID, true);
            if (photoComment == null)
                return;

            //发起事件
            EventEvents.BeforeEventPhotoCommentChange(photoComment, ObjectState.Delete);

            //删除数据库记录            
            EventDataProvider eventProvider = EventDataProvider.Instance();
            // The attachment ID is passed along with the comment ID so the provider has the
            // comment's owner as well.
            eventProvider.DeleteEventPhotoComment(commentID, photoComment.AttachmentID);

            //发起事件
            EventEvents.AfterEventPhotoCommentChange(photoComment, ObjectState.Delete);
            // Points are reduced only for WaitingAudit or PassAudit comments. A comment still in
            // New never got the creation increment.
            if (photoComment.AuditingStatus == AuditingStatuses.WaitingAudit || photoComment.AuditingStatus == AuditingStatuses.PassAudit)
                EventEvents.AfterPointChangeOfEventPhotoComment(photoComment, ObjectState.Delete, UserPointDirection.Reduction);

            // The cache entry is marked deleted, not removed, so GetEventPhotoComment sees
            // IsDeletedInDataBase and returns null without querying the provider.
            photoComment.IsDeletedInDataBase = true;
            CacheRepository.MarkDeletion(GetCacheKey_EventPhotoComment(photoComment.CommentID), photoComment, CachingExpirationTypes.UserObject);
        }

        /// <summary>
        /// Reads the cache first; isRealTime is passed through to the cache lookup. On a cache miss
        /// the provider result is cached. A cached object flagged as deleted is reported as null.
        /// </summary>
        public static EventPhotoComment GetEventPhotoComment(int commentID, bool isRealTime)
        {
            string cacheKey = GetCacheKey_EventPhotoComment(commentID);
            EventPhotoComment photoComment = CacheRepository.Get(cacheKey, isRealTime) as EventPhotoComment;
            if (photoComment == null)
            {
                EventDataProvider eventProvider = EventDataProvider.Instance();
                photoComment = eventProvider.GetEventPhotoComment(commentID);
                CacheRepository.Add(cacheKey, photoComment, CachingExpirationTypes.UserObject);
            }
            else if (photoComment.IsDeletedInDataBase)
            {
                return null;
            }

            return photoComment;
        }

        public static PagingDataSet<EventPhotoComment> GetEventPhotoComments(int attachmentID, int pageIndex, bool isRealTime)
        {
            // A non-positive attachment ID returns an empty set without touching the cache or the
            // database.
            if (attachmentID <= 0)
                return new PagingDataSet<EventPhotoComment>();

            string cacheKeyPagingID = GetCacheKey_EventPhotoCommentIDs(attachmentID);
            int pageSize = EventConfiguration.Instance().CommentsPerPage;
            Common.Application application = Applications.GetApplication(ApplicationIDs.Instance().Event());

            BlockPagingID blockPagingID = CacheRepository.Get(cacheKeyPagingID, isRealTime) as BlockPagingID;
            if (blockPagingID == null)
            {
                EventDataProvider eventProvider = EventDataProvider.Instance();
                // The whole ID list is loaded once, filtered to the statuses the application shows
                // publicly, with int.MaxValue bounds. Every page is then sliced from this cached
                // list.
                blockPagingID = eventProvider.GetEventPhotoCommentIDs(attachmentID, application.AuditingStatusForPublicDisplay,
                     ValueHelper.GetSafeSqlInt(int.MaxValue),
                     ValueHelper.GetSafeSqlInt(int.MaxValue),
                     1);
                CacheRepository.Add(cacheKeyPagingID, blockPagingID, CachingExpirationTypes.RelativelyStable);
            }

            // Deleted or missing comments are dropped while the IDs are resolved. A page can
            // therefore hold fewer than pageSize items, while TotalRecords still reports the
            // cached list's count.
            List<int> commentIDs = blockPagingID.GetPagingIDs(pageSize, pageIndex);
            IList<EventPhotoComment> photoComments = PopulateEventPhotoCommentsFromIDs(commentIDs, false);

            return new PagingDataSet<EventPhotoComment>(photoComments) { PageIndex = pageIndex, PageSize = pageSize, TotalRecords = blockPagingID.TotalRecords };
        }

        /// <summary>
        /// Admin search leaves paging to the provider, capped at PrimaryMaxRecords, so GetAll takes
        /// every ID returned for the page. Comments are then read in real time.
        /// </summary>
        public static PagingDataSet<EventPhotoComment> GetEventPhotoCommentsForAdmin(int userID, string bodyKeywords,
            AuditingStatusesForDisplay? auditingStatusForDisplay, int pageSize, int pageIndex)
        {
            EventDataProvider eventProvider = EventDataProvider.Instance();
            BlockPagingID blockPagingID = eventProvider.GetEventPhotoCommentsForAdmin(userID, bodyKeywords,
                auditingStatusForDisplay,
                EventConfiguration.Instance().PrimaryMaxRecords,
                pageSize, pageIndex);

            IList<EventPhotoComment> photoComments = PopulateEventPhotoCommentsFromIDs(blockPagingID.GetAll(), true);

            return new PagingDataSet<EventPhotoComment>(photoComments) { PageIndex = pageIndex, PageSize = pageSize, TotalRecords = blockPagingID.TotalRecords };
        }

        /// <summary>
        /// Keeps the order of the ID list and leaves out IDs that resolve to null, such as comments
        /// marked deleted.
        /// </summary>
        private static IList<EventPhotoComment> PopulateEventPhotoCommentsFromIDs(List<int> commentIDs, bool isRealTime)
        {
            IList<EventPhotoComment> photoComments = new List<EventPhotoComment>();
            foreach (int commentID in commentIDs)
            {
                EventPhotoComment photoComment = GetEventPhotoComment(commentID, isRealTime);
                if (photoComment != null)
                    photoComments.Add(photoComment);
            }

            return photoComments;
        }

        private static string GetCacheKey_EventPhotoComment(int commentID)
        {
            // This key is shared by the read, update, audit and delete paths. For example, comment
            // 42 is cached under "EventPhotoComment-42".
            return "EventPhotoComment-" + commentID;
        }

        private static string GetCacheKey_EventPhotoCommentIDs(int attachmentID)
        {
            // Creation inserts new IDs into the list under this key, and GetEventPhotoComments
            // loads the list under the same key when it is missing.
            return "EventPhotoCommentIDs::attachmentID-" + attachmentID;
        }
    }
}

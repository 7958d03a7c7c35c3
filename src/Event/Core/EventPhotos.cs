/*
 * Handles event photo upload, lookup, admin paging, batch moderation and deletion. Each change is
 * wrapped in EventEvents before and after hooks. User points follow the auditing status: they rise
 * only when an upload is stored as Passed, may move when moderation changes a status, and fall
 * when a Passed photo is deleted. Records come from EventDataProvider, and EventAttachmentManager
 * handles the file.
 */
using System.Collections.Generic;
using System.IO;
using DalroNia.Configuration;
using DalroNia.Common;

namespace DalroNia.Event
{
    /// <summary>
    /// 活动照片的业务逻辑
    /// </summary>
    public static class EventPhotos
    {
        /// <summary>
        /// 上传活动照片（需审核时为待审核）
        /// </summary>
        public static void CreateEventPhoto(EventPhoto photo, Stream contentStream)
        {
            // This stays null while the photo waits for review, so a Pending upload raises no
            // point change.
            UserPointDirection? userPointDirection = null;
            if (Auditings.NeedAuditing(photo.UserID, AuditingItemKeys.Instance().EventPhoto(), AuditingStrictDegrees.Stricter))
                photo.AuditingStatus = AuditingStatuses.Pending;
            else
            {
                photo.AuditingStatus = AuditingStatuses.Passed;
                userPointDirection = UserPointDirection.Increment;
            }

            EventEvents.BeforeEventPhotoChange(photo, ObjectState.Create);
            EventAttachmentManager.Instance().CreateEventPhoto(photo, contentStream);
            EventEvents.AfterEventPhotoChange(photo, ObjectState.Create);
            if (userPointDirection != null)
                EventEvents.AfterPointChangeOfEventPhoto(photo, ObjectState.Create, (UserPointDirection)userPointDirection);
        }

        /// <summary>
        /// 获取活动照片
        /// </summary>
        public static EventPhoto GetEventPhoto(int attachmentID, bool isRealTime)
        {
            return EventDataProvider.Instance().GetEventPhoto(attachmentID);
        }

        /// <summary>
        /// 后台获取活动照片
        /// </summary>
        public static PagingDataSet<EventPhoto> GetEventPhotosForAdmin(int userID, string keywords, AuditingStatusesForDisplay? auditingStatusForDisplay, int pageSize, int pageIndex)
        {
            // PrimaryMaxRecords caps the reported total. If the provider counts 5000 matches and
            // the cap is 1000, TotalRecords becomes 1000, which limits the pages offered.
            BlockPagingID ids = EventDataProvider.Instance().GetEventPhotosForAdmin(userID, keywords, auditingStatusForDisplay, EventConfiguration.Instance().PrimaryMaxRecords, pageSize, pageIndex);
            List<EventPhoto> photos = new List<EventPhoto>();
            foreach (int attachmentID in ids.GetAll())
            {
                EventPhoto photo = GetEventPhoto(attachmentID, true);
                // IDs whose photo can no longer be loaded are skipped, so a page may hold fewer
                // items than pageSize.
                if (photo != null)
                    photos.Add(photo);
            }
            return new PagingDataSet<EventPhoto>(photos) { PageIndex = pageIndex, PageSize = pageSize, TotalRecords = ids.TotalRecords };
        }

        /// <summary>
        /// 批量更新活动照片的审核状态
        /// </summary>
        public static void UpdateEventPhotoAuditingStatus(List<int> attachmentIDs, AuditingStatuses auditingStatus)
        {
            foreach (int attachmentID in attachmentIDs)
            {
                EventPhoto photo = GetEventPhoto(attachmentID, true);
                if (photo == null)
                    continue;
                // The stored status is compared with the new one before anything is written,
                // because after the batch update the old status would no longer be available.
                UserPointDirection? userPointDirection = Auditings.ResolvePointChangeStatus(photo.AuditingStatus, auditingStatus);
                if (userPointDirection != null)
                    EventEvents.AfterPointChangeOfEventPhoto(photo, ObjectState.Update, (UserPointDirection)userPointDirection);
            }
            // A single provider call updates the whole list, including IDs skipped above for
            // having no photo.
            EventDataProvider.Instance().UpdateEventPhotoAuditingStatus(attachmentIDs, auditingStatus);
        }

        /// <summary>
        /// 删除活动照片（及其评论和文件）
        /// </summary>
        public static void DeleteEventPhoto(int attachmentID)
        {
            EventPhoto photo = GetEventPhoto(attachmentID, true);
            if (photo == null)
                return;
            EventEvents.BeforeEventPhotoChange(photo, ObjectState.Delete);
            // The database row goes first, then the file. The photo object read above still feeds
            // the after hook and the point reduction.
            EventDataProvider.Instance().DeleteEventPhoto(attachmentID);
            EventAttachmentManager.Instance().DeleteEventPhotoFile(photo);
            EventEvents.AfterEventPhotoChange(photo, ObjectState.Delete);
            if (photo.AuditingStatus == AuditingStatuses.Passed)
                EventEvents.AfterPointChangeOfEventPhoto(photo, ObjectState.Delete, UserPointDirection.Reduction);
        }
    }
}

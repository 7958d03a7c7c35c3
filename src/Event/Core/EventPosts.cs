/*
 * Handles event messages: lookup, admin paging, batch moderation and deletion. It mirrors
 * EventPhotos without the file step. Reads go directly to EventDataProvider. Moderation raises
 * point events message by message before one batch update, and deletion runs the before and after
 * hooks around the database call.
 */
using System.Collections.Generic;
using DalroNia.Common;

namespace DalroNia.Event
{
    /// <summary>
    /// 活动留言的业务逻辑
    /// </summary>
    public static class EventPosts
    {
        /// <summary>
        /// 获取活动留言
        /// </summary>
        public static EventPost GetEventPost(int postID, bool isRealTime)
        {
            return EventDataProvider.Instance().GetEventPost(postID);
        }

        /// <summary>
        /// 后台获取活动留言
        /// </summary>
        public static PagingDataSet<EventPost> GetEventPostsForAdmin(int userID, string keywords, AuditingStatusesForDisplay? auditingStatusForDisplay, int pageSize, int pageIndex)
        {
            // PrimaryMaxRecords caps TotalRecords in the provider. Messages that fail to load are
            // dropped, so a page can be shorter than pageSize.
            BlockPagingID ids = EventDataProvider.Instance().GetEventPostsForAdmin(userID, keywords, auditingStatusForDisplay, EventConfiguration.Instance().PrimaryMaxRecords, pageSize, pageIndex);
            List<EventPost> posts = new List<EventPost>();
            foreach (int postID in ids.GetAll())
            {
                EventPost post = GetEventPost(postID, true);
                if (post != null)
                    posts.Add(post);
            }
            return new PagingDataSet<EventPost>(posts) { PageIndex = pageIndex, PageSize = pageSize, TotalRecords = ids.TotalRecords };
        }

        /// <summary>
        /// 批量更新活动留言的审核状态
        /// </summary>
        public static void UpdateEventPostAuditingStatus(List<int> postIDs, AuditingStatuses auditingStatus)
        {
            foreach (int postID in postIDs)
            {
                EventPost post = GetEventPost(postID, true);
                if (post == null)
                    continue;
                // ResolvePointChangeStatus decides from the old and new status whether points
                // move. A null result means no change, so nothing is raised for that message.
                UserPointDirection? userPointDirection = Auditings.ResolvePointChangeStatus(post.AuditingStatus, auditingStatus);
                if (userPointDirection != null)
                    EventEvents.AfterPointChangeOfEventPost(post, ObjectState.Update, (UserPointDirection)userPointDirection);
            }
            // The write happens after the loop, so every point event above still sees the old
            // status.
            EventDataProvider.Instance().UpdateEventPostAuditingStatus(postIDs, auditingStatus);
        }

        /// <summary>
        /// 删除活动留言
        /// </summary>
        public static void DeleteEventPost(int postID)
        {
            EventPost post = GetEventPost(postID, true);
            if (post == null)
                return;
            EventEvents.BeforeEventPostChange(post, ObjectState.Delete);
            EventDataProvider.Instance().DeleteEventPost(postID);
            EventEvents.AfterEventPostChange(post, ObjectState.Delete);
            // Points are reduced only for a message that had passed, and only after the delete
            // hooks have run.
            if (post.AuditingStatus == AuditingStatuses.Passed)
                EventEvents.AfterPointChangeOfEventPost(post, ObjectState.Delete, UserPointDirection.Reduction);
        }
    }
}

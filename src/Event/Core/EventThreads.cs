/*
 * Handles events: cached lookup, admin search, batch moderation, deletion, category moves and
 * pending counts. GetEvent keys the cache on the event ID and skips the cache read when real-time
 * data is requested. It then refills the entry from EventDataProvider. Moderation and deletion
 * remove the entry after writing, so the next cached read reloads. Point changes come from the old
 * and new auditing status, and deletion runs the before and after hooks.
 */
using System.Collections.Generic;
using DalroNia.Caching;
using DalroNia.Common;

namespace DalroNia.Event
{
    /// <summary>
    /// 活动的业务逻辑
    /// </summary>
    public static class EventThreads
    {
        /// <summary>
        /// 获取活动（从缓存或数据库）
        /// </summary>
        public static EventThread GetEvent(int eventID)
        {
            // Defaults to a cached read. Callers that must see data just written use the
            // two-argument form with true.
            return GetEvent(eventID, false);
        }

        /// <summary>
        /// 获取活动
        /// </summary>
        /// <param name="isRealTime">是否需要实时数据</param>
        public static EventThread GetEvent(int eventID, bool isRealTime)
        {
            string cacheKey = GetCacheKey_Event(eventID);
            // With isRealTime set, the cache is not read, but the fresh result still replaces the
            // entry, so a real-time read also refreshes it.
            EventThread eventThread = isRealTime ? null : CacheRepository.Get(cacheKey, false) as EventThread;
            if (eventThread == null)
            {
                eventThread = EventDataProvider.Instance().GetEvent(eventID);
                CacheRepository.AddOrReplace(cacheKey, eventThread, CachingExpirationTypes.UserObject);
            }
            return eventThread;
        }

        /// <summary>
        /// 按条件查询活动（后台管理）
        /// </summary>
        public static PagingDataSet<EventThread> GetThreadsForSearch(EventThreadFullQuery query, int pageSize, int pageIndex)
        {
            BlockPagingID ids = EventDataProvider.Instance().GetEventThreadIDsForSearch(query, pageSize, pageIndex);
            List<EventThread> threads = new List<EventThread>();
            foreach (int eventID in ids.GetAll())
            {
                // Each search hit is read fresh, and events that no longer load are dropped from
                // the page.
                EventThread eventThread = GetEvent(eventID, true);
                if (eventThread != null)
                    threads.Add(eventThread);
            }
            return new PagingDataSet<EventThread>(threads) { PageIndex = pageIndex, PageSize = pageSize, TotalRecords = ids.TotalRecords };
        }

        /// <summary>
        /// 批量更新活动的审核状态
        /// </summary>
        public static void UpdateEventAuditingStatus(List<int> eventIDs, AuditingStatuses auditingStatus)
        {
            foreach (int eventID in eventIDs)
            {
                EventThread eventThread = GetEvent(eventID, true);
                if (eventThread == null)
                    continue;
                UserPointDirection? userPointDirection = Auditings.ResolvePointChangeStatus(eventThread.AuditingStatus, auditingStatus);
                if (userPointDirection != null)
                    EventEvents.AfterPointChangeOfEventThread(eventThread, ObjectState.Update, (UserPointDirection)userPointDirection);
            }
            // Cache entries are removed after the database write. Removing them first would let a
            // read in between cache the old status again.
            EventDataProvider.Instance().UpdateEventAuditingStatus(eventIDs, auditingStatus);
            foreach (int eventID in eventIDs)
                CacheRepository.Remove(GetCacheKey_Event(eventID));
        }

        /// <summary>
        /// 删除活动（及其成员、照片、留言）
        /// </summary>
        public static void DeleteEvent(int eventID)
        {
            EventThread eventThread = GetEvent(eventID, true);
            if (eventThread == null)
                return;

            EventEvents.BeforeEventChange(eventThread, ObjectState.Delete);
            EventDataProvider.Instance().DeleteEvent(eventID);
            // Removed right after the delete, so later cached reads go back to the provider.
            CacheRepository.Remove(GetCacheKey_Event(eventID));
            EventEvents.AfterEventChange(eventThread, ObjectState.Delete);
            // Points are reduced only when the deleted event had passed auditing.
            if (eventThread.AuditingStatus == AuditingStatuses.Passed)
                EventEvents.AfterPointChangeOfEventThread(eventThread, ObjectState.Delete, UserPointDirection.Reduction);
        }

        /// <summary>
        /// 合并站点类别时把活动移到目标类别
        /// </summary>
        public static void UpdateEventSiteCategories(int fromSiteCategoryID, int toSiteCategoryID)
        {
            EventDataProvider.Instance().UpdateEventSiteCategories(fromSiteCategoryID, toSiteCategoryID);
        }


        /// <summary>
        /// 后台管理中心的待处理数
        /// </summary>
        public static Dictionary<EventManageableCounts, int> GetManageableCounts()
        {
            return EventDataProvider.Instance().GetManageableCounts();
        }

        /// <summary>
        /// Event 42 maps to "EventThread-42". The cached read and every removal build their keys
        /// here, so they always match.
        /// </summary>
        private static string GetCacheKey_Event(int eventID)
        {
            return "EventThread-" + eventID;
        }
    }
}

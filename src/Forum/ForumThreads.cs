/*
 * Holds business logic for forum threads on top of ForumDataProvider and the cache repository.
 * GetThread serves a thread from the cache or the database and hides threads flagged as deleted;
 * DeleteThread and GetThreadsForManage both read through it with isRealTime true. DeleteThread
 * raises the before- and after-change events around deleting every post's attachments and the
 * thread row, then leaves a deletion-flagged copy in the cache. The remaining methods pass user
 * deletion straight to the provider, and they check or record attachment downloads by the
 * requester's IP address.
 */
using System.Collections.Generic;
using DalroNia.Caching;
using DalroNia.Common;
using DalroNia.Utils;

namespace DalroNia.Forum
{
    /// <summary>
    /// 论坛主题的业务逻辑
    /// </summary>
    public static class ForumThreads
    {
        /// <summary>
        /// 同一地址重复下载附件的最短间隔（秒），间隔内的下载视为多线程下载
        /// </summary>
        private const int MultiThreadedDownloadSeconds = 10;

        /// <summary>
        /// 获取主题
        /// </summary>
        public static ForumThread GetThread(int threadID, bool isRealTime)
        {
            string cacheKey = GetCacheKey_Thread(threadID);
            // isRealTime is handed to the cache repository along with the key; a miss falls
            // through to the database.
            ForumThread thread = CacheRepository.Get(cacheKey, isRealTime) as ForumThread;
            if (thread == null)
            {
                thread = ForumDataProvider.Instance().GetThread(threadID);
                // The provider result is added to the cache even when it is null.
                CacheRepository.Add(cacheKey, thread, CachingExpirationTypes.UntilDataBaseNodification);
            }
            // A thread flagged IsDeletedInDataBase, as DeleteThread leaves in the cache, is
            // reported as missing.
            return thread == null || thread.IsDeletedInDataBase ? null : thread;
        }

        /// <summary>
        /// 删除主题（连同其贴子的附件）
        /// </summary>
        public static void DeleteThread(int threadID)
        {
            // The thread is read with isRealTime true; if it is already gone or flagged deleted,
            // the call ends without raising any event.
            ForumThread thread = GetThread(threadID, true);
            if (thread == null)
                return;

            ForumEvents.BeforeForumThreadChange(thread, ObjectState.Delete);
            // Collects every post ID of the thread in one page, with no reply-user filter,
            // ascending order, record cap 0 and the largest SQL int as page size on page 1, before
            // the thread row is deleted.
            BlockPagingID postIDs = ForumDataProvider.Instance().GetPostIDsOfThread(threadID, null, false, 0, ValueHelper.GetSqlMaxInt(), 1);
            foreach (int postID in postIDs.GetAll())
                ForumAttachmentManager.Instance().DeleteAttachmentsByAssociateID(postID);
            ForumDataProvider.Instance().CreateUpadateThread(thread, DataProviderAction.Delete);
            ForumEvents.AfterForumThreadChange(thread, ObjectState.Delete);

            // The deleted object stays in the cache with the flag set, so later GetThread calls
            // that hit the cache return null.
            thread.IsDeletedInDataBase = true;
            CacheRepository.MarkDeletion(GetCacheKey_Thread(threadID), thread, CachingExpirationTypes.UntilDataBaseNodification);
        }

        /// <summary>
        /// 获取用于管理的主题
        /// </summary>
        public static PagingDataSet<ForumThread> GetThreadsForManage(string subjectKeyword, int? groupID, int? sectionID, int? sponsorUserID, int? presentAreaID, AuditingStatusesForDisplay? auditingStatusesForDisplay, int pageSize, int pageIndex)
        {
            BlockPagingID threadIDs = ForumDataProvider.Instance().GetThreadIDsForManage(subjectKeyword, groupID, sectionID, sponsorUserID, presentAreaID, auditingStatusesForDisplay
                , ForumConfiguration.Instance().PrimaryMaxRecords, pageSize, pageIndex);

            List<ForumThread> threads = new List<ForumThread>();
            // Threads that no longer load are skipped, so a page can hold fewer than pageSize
            // items while TotalRecords still counts them.
            foreach (int threadID in threadIDs.GetAll())
            {
                ForumThread thread = GetThread(threadID, true);
                if (thread != null)
                    threads.Add(thread);
            }
            return new PagingDataSet<ForumThread>(threads) { PageIndex = pageIndex, PageSize = pageSize, TotalRecords = threadIDs.TotalRecords };
        }

        #region 删除用户

        /// <summary>
        /// 删除用户的论坛内容
        /// </summary>
        public static void DeleteUser(int userID)
        {
            ForumDataProvider.Instance().DeleteUser(userID);
        }

        /// <summary>
        /// 删除用户并把其论坛内容转给另一用户
        /// </summary>
        public static void DeleteUserAndReassignContent(int userID, string reassignUserName)
        {
            ForumDataProvider.Instance().DeleteUserAndReassignContent(userID, reassignUserName);
        }

        #endregion

        #region 附件下载

        /// <summary>
        /// 当前地址是否在短时间内重复下载同一附件（多线程下载）
        /// </summary>
        public static bool IsMultiThreadedDownload(int attachmentID)
        {
            // True when the current IP address already has a download of this attachment within
            // the last 10 seconds.
            return ForumAttachmentDataProvider.Instance().GetDownloadCountOfIP(attachmentID, WebUtils.IPAddress, MultiThreadedDownloadSeconds) > 0;
        }

        /// <summary>
        /// 记录一次附件下载（当前用户及地址）
        /// </summary>
        public static void CreateForumDownLoadRecord(int attachmentID)
        {
            User user = Globals.GetCurrentUser();
            // Anonymous requests are recorded with user ID 0.
            ForumAttachmentDataProvider.Instance().CreateDownloadRecord(attachmentID, user == null ? 0 : user.UserID, WebUtils.IPAddress);
        }

        #endregion

        private static string GetCacheKey_Thread(int threadID)
        {
            // For example, threadID 42 gives "ForumThread::ThreadID:42".
            return "ForumThread::ThreadID:" + threadID;
        }
    }
}

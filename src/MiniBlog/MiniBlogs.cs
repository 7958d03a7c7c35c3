/*
 * Sits between callers and MiniBlogDataProvider for threads, comments and per-owner sections, with
 * one shared cache in front of the provider. Reads build a key (a per-item
 * "MiniBlogThread:{id}"-style key, or the query's CacheKey for paged lists), try the cache, then
 * fall back to the provider and store what it returns. Writes stamp the post source and auditing
 * status, raise the Before event, call the provider, raise the After event and evict cached
 * entries. Eviction works by key prefix, so it depends on the prefixes here matching the formats
 * built by MiniBlogThreadQuery.CacheKey and MiniBlogCommentQuery.CacheKey; changing either side
 * stops lists from being refreshed.
 */
using System.Collections.Generic;

using DalroNia.Configuration;
using DalroNia.Common;
using DalroNia.Caching;
using DalroNia.Utils;

namespace DalroNia.MiniBlog
{
    /// <summary>
    /// MiniBlog static helper class.
    /// </summary>
    public static class MiniBlogs
    {

        /// <summary>
        /// Every method reads and evicts through this one cache, which is obtained under the name
        /// returned by the MiniBlog extension, "MiniBlog".
        /// </summary>
        private static readonly PRIBENIXCacheManager CacheManager = PRIBENIXCacheManagerFactory.GetCacheManager(CacheManagerNames.Instance().MiniBlog());

        #region Thread

        /// <summary>
        /// create a new thread
        /// </summary>
        public static void CreateThread(MiniBlogThread thread)
        {
            // Only web posts get the current request IP as their source; other post modes keep
            // whatever PostSource the caller set.
            if (thread.PostMode == PostModes.Web)
                thread.PostSource = WebUtils.IPAddress;

            //auditing
            if (Auditings.NeedAuditing(thread.UserID, AuditingItemKeys.Instance().MiniBlogThread(), AuditingStrictDegrees.Middle))
                thread.AuditingStatus = AuditingStatuses.NeedAuditing;
            else
                thread.AuditingStatus = AuditingStatuses.AuditingTrue;

            // The auditing status is decided before this event, so handlers already see
            // NeedAuditing or AuditingTrue.
            MiniBlogEvents.BeforeMiniBlogThreadChange(thread, ObjectState.Create);

            //do create
            MiniBlogDataProvider.Instance().CreateThread(thread);

            // A positive ThreadID is taken as the sign that the provider stored the thread;
            // otherwise no cache is cleared and the After event is not raised.
            if (thread.ThreadID > 0)
            {
                // Passing -1 skips the single-thread entry, which a new thread cannot have yet,
                // while still dropping the owner's list pages and the pages with no owner filter.
                ClearThreadCache(thread.OwnerUserID, -1);
                ClearSectionCache(thread.OwnerUserID);

                MiniBlogEvents.AfterMiniBlogThreadChange(thread, ObjectState.Create);
            }
        }

        /// <summary>
        /// Deletes the threads.
        /// </summary>
        /// <param name="threadIDs">The thread IDs.</param>
        public static void DeleteThreads(List<int> threadIDs)
        {
            // Each ID goes through the full single-thread delete, so events and cache clearing run
            // once per thread, and IDs that load no thread are skipped.
            foreach (int threadID in threadIDs)
            {
                DeleteThread(threadID);
            }
        }

        /// <summary>
        /// Deletes the thread.
        /// </summary>
        /// <param name="threadID">The thread ID.</param>
        public static void DeleteThread(int threadID)
        {
            // The thread is loaded first because the delete needs its OwnerUserID to know which
            // list and section entries to evict.
            MiniBlogThread thread = MiniBlogs.GetThread(threadID);
            if (thread != null)
                DeleteThread(thread);
        }

        /// <summary>
        /// Deletes the thread.
        /// </summary>
        /// <param name="thread">The thread.</param>
        public static void DeleteThread(MiniBlogThread thread)
        {
            MiniBlogEvents.BeforeMiniBlogThreadChange(thread, ObjectState.Delete);

            // Caches are cleared only after the After event, so a read through this class during
            // that event can still return the cached copy.
            MiniBlogDataProvider.Instance().DeleteThread(thread.ThreadID);

            MiniBlogEvents.AfterMiniBlogThreadChange(thread, ObjectState.Delete);

            ClearThreadCache(thread.OwnerUserID, thread.ThreadID);
            ClearSectionCache(thread.OwnerUserID);
        }

        /// <summary>
        /// Updates the thread auditing statuses.
        /// </summary>
        /// <param name="threadIDs">The thread IDs.</param>
        /// <param name="auditingStatus">The auditing status.</param>
        public static void UpdateThreadAuditingStatuses(List<int> threadIDs, AuditingStatuses auditingStatus)
        {
            // All rows are updated in one provider call; the loop then loads each thread only to
            // learn its owner for eviction.
            MiniBlogDataProvider.Instance().UpdateThreadAuditingStatuses(threadIDs, auditingStatus);

            foreach (int threadID in threadIDs)
            {
                MiniBlogThread thread = GetThread(threadID, true);
                thread.AuditingStatus = auditingStatus;

                // -1 leaves the single cached thread in place; the owner's list pages, the
                // unfiltered list pages and the owner's section are removed.
                ClearThreadCache(thread.OwnerUserID, -1);
                ClearSectionCache(thread.OwnerUserID);
            }
        }

        /// <summary>
        /// Gets the thread.
        /// </summary>
        /// <param name="threadID">The thread ID.</param>
        public static MiniBlogThread GetThread(int threadID)
        {
            return GetThread(threadID, true);
        }

        /// <summary>
        /// Gets the thread.
        /// </summary>
        /// <param name="threadID">The thread id.</param>
        /// <param name="useCache">if set to <c>true</c> [use cache].</param>
        /// <returns>A thread</returns>
        public static MiniBlogThread GetThread(int threadID, bool useCache)
        {
            // The prefix "MiniBlogThread:" has no trailing "s", so the "MiniBlogThreads::" list
            // evictions never remove these single entries.
            string key = string.Format("MiniBlogThread:{0}", threadID);

            MiniBlogThread thread = null;

            if (useCache)
                thread = CacheManager.Get(key) as MiniBlogThread;

            // With useCache false the cache is neither read nor written, and every call goes to
            // the provider.
            if (thread == null)
            {
                thread = MiniBlogDataProvider.Instance().GetThread(threadID);
                if (useCache)
                    CacheManager.Add(key, thread, PRIBENIXCacheManager.CachingExpirationType.UsersBlogRelatedContent);
            }

            return thread;
        }


        /// <summary>
        /// Gets the threads.
        /// </summary>
        /// <returns></returns>
        public static PagingDataSet<MiniBlogThread> GetThreads(MiniBlogThreadQuery query)
        {
            return GetThreads(query, true);
        }


        /// <summary>
        /// Gets a collection of MiniBlogThread matching the search parameters
        /// </summary>
        /// <returns></returns>
        public static PagingDataSet<MiniBlogThread> GetThreads(MiniBlogThreadQuery query, bool useCache)
        {
            // The key carries owner, auditing filter, friend ID, page index, page size and paging
            // flag; for example OwnerUserID 5 on page 2 gives a key starting
            // "MiniBlogThreads::OwnerUserID:5-", which ClearThreadCache(5, ...) removes.
            string key = query.CacheKey;

            PagingDataSet<MiniBlogThread> threads = null;

            if (useCache)
                threads = CacheManager.Get(key) as PagingDataSet<MiniBlogThread>;

            if (threads == null)
            {
                threads = MiniBlogDataProvider.Instance().GetThreads(query);
                // List results use the summary expiration type, while single threads and comments
                // use UsersBlogRelatedContent.
                if (useCache)
                    CacheManager.Add(key, threads, PRIBENIXCacheManager.CachingExpirationType.UsersBlogRelatedContentSummary);
            }

            return threads;
        }

        #endregion


        #region Comment

        /// <summary>
        /// create a new comment
        /// </summary>
        public static void CreateComment(MiniBlogComment comment)
        {
            // Same source and auditing steps as CreateThread, but checked against the comment
            // auditing key.
            if (comment.PostMode == PostModes.Web)
                comment.PostSource = WebUtils.IPAddress;

            //auditing
            if (Auditings.NeedAuditing(comment.UserID, AuditingItemKeys.Instance().MiniBlogComment(), AuditingStrictDegrees.Middle))
                comment.AuditingStatus = AuditingStatuses.NeedAuditing;
            else
                comment.AuditingStatus = AuditingStatuses.AuditingTrue;

            MiniBlogEvents.BeforeMiniBlogCommentChange(comment, ObjectState.Create);

            //do create
            MiniBlogDataProvider.Instance().CreateComment(comment);

            // The check is on the comment's ThreadID; only when it is positive are caches cleared
            // and the After event raised.
            if (comment.ThreadID > 0)
            {
                // These two prefixes drop the comment list pages for this owner and for queries
                // left at OwnerUserID -1; a prefix such as "OwnerUserID:5" also matches owner 50.
                CacheManager.RemoveItemsByStartsWith(string.Format("MiniBlogComments::OwnerUserID:{0}", comment.OwnerUserID));
                CacheManager.RemoveItemsByStartsWith(string.Format("MiniBlogComments::OwnerUserID:{0}", -1));
                // The parent thread's single entry and its owner's thread lists are dropped as
                // well as the comment lists.
                ClearThreadCache(comment.OwnerUserID, comment.ThreadID);

                MiniBlogEvents.AfterMiniBlogCommentChange(comment, ObjectState.Create);
            }
        }

        /// <summary>
        /// Deletes the comments.
        /// </summary>
        /// <param name="commentIDs">The comment IDs.</param>
        public static void DeleteComments(List<int> commentIDs)
        {
            // Each comment is deleted separately, so events and evictions run once per ID and
            // unknown IDs are skipped.
            foreach (int commentID in commentIDs)
            {
                DeleteComment(commentID);
            }
        }

        /// <summary>
        /// Deletes the comment.
        /// </summary>
        /// <param name="commentID">The comment ID.</param>
        public static void DeleteComment(int commentID)
        {
            // The comment is read straight from the provider, bypassing the cache, unlike
            // DeleteThread, which loads through GetThread.
            MiniBlogComment comment = MiniBlogDataProvider.Instance().GetComment(commentID);
            if (comment != null)
            {
                DeleteComment(comment);
            }
        }

        /// <summary>
        /// Deletes the comment.
        /// </summary>
        /// <param name="comment">The comment.</param>
        public static void DeleteComment(MiniBlogComment comment)
        {
            MiniBlogEvents.BeforeMiniBlogCommentChange(comment, ObjectState.Delete);

            MiniBlogDataProvider.Instance().DeleteComment(comment.CommentID);

            MiniBlogEvents.AfterMiniBlogCommentChange(comment, ObjectState.Delete);

            CacheManager.RemoveItemsByStartsWith(string.Format("MiniBlogComments::OwnerUserID:{0}", comment.OwnerUserID));
            CacheManager.RemoveItemsByStartsWith(string.Format("MiniBlogComments::OwnerUserID:{0}", -1));
            // This is the key GetComment stores single comments under.
            CacheManager.Remove(string.Format("MiniBlogComment:{0}", comment.CommentID));
            ClearThreadCache(comment.OwnerUserID, comment.ThreadID);
        }

        /// <summary>
        /// Updates the comment auditing statuses.
        /// </summary>
        /// <param name="commentIDs">The comment IDs.</param>
        /// <param name="auditingStatus">The auditing status.</param>
        public static void UpdateCommentAuditingStatuses(List<int> commentIDs, AuditingStatuses auditingStatus)
        {
            MiniBlogDataProvider.Instance().UpdateCommentAuditingStatuses(commentIDs, auditingStatus);
            // "MiniBlogComment" is a prefix of both "MiniBlogComment:{id}" and
            // "MiniBlogComments::", so every cached single comment and every comment list page for
            // all owners is dropped; thread and section entries are not touched.
            CacheManager.RemoveItemsByStartsWith("MiniBlogComment");
        }


        /// <summary>
        /// Gets the comment.
        /// </summary>
        /// <param name="CommentID">The comment ID.</param>
        public static MiniBlogComment GetComment(int CommentID)
        {
            return GetComment(CommentID, true);
        }

        /// <summary>
        /// Gets the comment.
        /// </summary>
        /// <param name="CommentID">The comment id.</param>
        /// <param name="useCache">if set to <c>true</c> [use cache].</param>
        /// <returns>A comment</returns>
        public static MiniBlogComment GetComment(int CommentID, bool useCache)
        {
            // Same read-through pattern as GetThread, keyed per comment ID.
            string key = string.Format("MiniBlogComment:{0}", CommentID);

            MiniBlogComment comment = null;

            if (useCache)
                comment = CacheManager.Get(key) as MiniBlogComment;

            if (comment == null)
            {
                comment = MiniBlogDataProvider.Instance().GetComment(CommentID);
                if (useCache)
                    CacheManager.Add(key, comment, PRIBENIXCacheManager.CachingExpirationType.UsersBlogRelatedContent);
            }
            return comment;
        }

        /// <summary>
        /// Gets the comments.
        /// </summary>
        /// <returns></returns>
        public static PagingDataSet<MiniBlogComment> GetComments(MiniBlogCommentQuery query)
        {
            return GetComments(query, true);
        }




        /// <summary>
        /// Gets a collection of MiniBlogComment matching the search parameters
        /// </summary>
        /// <returns></returns>
        public static PagingDataSet<MiniBlogComment> GetComments(MiniBlogCommentQuery query, bool useCache)
        {
            // The key covers owner, thread, auditing filter, user, page index, page size and
            // paging flag, matching the "MiniBlogComments::OwnerUserID:" prefixes used when
            // evicting.
            string key = query.CacheKey;

            PagingDataSet<MiniBlogComment> comments = null;

            if (useCache)
                comments = CacheManager.Get(key) as PagingDataSet<MiniBlogComment>;

            if (comments == null)
            {
                comments = MiniBlogDataProvider.Instance().GetComments(query);
                if (useCache)
                    CacheManager.Add(key, comments, PRIBENIXCacheManager.CachingExpirationType.UsersBlogRelatedContentSummary);
            }

            return comments;
        }

        #endregion


        #region MiniBlog Section

        /// <summary>
        /// Gets the MiniBlogSection.
        /// </summary>
        /// <param name="ownerUserID">The owner user ID.</param>
        /// <param name="autoCreateIfNotExists">if set to <c>true</c> [auto create if not exists].</param>
        public static MiniBlogSection GetSection(int ownerUserID, bool autoCreateIfNotExists)
        {
            // Fixed to true, so sections are always read from and stored in the cache, with
            // SingleItem expiration.
            bool useCache = true;

            // The key holds only the owner ID, so once a section is cached the
            // autoCreateIfNotExists flag has no effect until the entry is evicted.
            string key = string.Format("MiniBlogSection:{0}", ownerUserID);

            MiniBlogSection miniBlogSection = null;

            if (useCache)
                miniBlogSection = CacheManager.Get(key) as MiniBlogSection;

            if (miniBlogSection == null)
            {
                miniBlogSection = MiniBlogDataProvider.Instance().GetSection(ownerUserID, autoCreateIfNotExists);
                if (useCache)
                    CacheManager.Add(key, miniBlogSection, PRIBENIXCacheManager.CachingExpirationType.SingleItem);
            }

            return miniBlogSection;
        }

        /// <summary>
        /// Deletes the user.
        /// </summary>
        /// <param name="userID">The user ID.</param>
        public static void DeleteUser(int userID)
        {
            // Only the provider is called here; no cached threads, comments or sections are
            // evicted.
            MiniBlogDataProvider.Instance().DeleteUser(userID);
        }

        #endregion


        #region Cache Operations

        /// <summary>
        /// A threadID of 0 or less skips the single entry and an ownerUserID of 0 or less skips the
        /// owner's pages, but pages built from queries left at OwnerUserID -1 are always dropped.
        /// </summary>
        private static void ClearThreadCache(int ownerUserID, int threadID)
        {
            if (threadID > 0)
                CacheManager.Remove(string.Format("MiniBlogThread:{0}", threadID));

            if (ownerUserID > 0)
                CacheManager.RemoveItemsByStartsWith(string.Format("MiniBlogThreads::OwnerUserID:{0}", ownerUserID));

            CacheManager.RemoveItemsByStartsWith(string.Format("MiniBlogThreads::OwnerUserID:{0}", -1));
        }

        /// <summary>
        /// Eviction is by prefix, so owner 5 also clears owner 50's section entry; owners of 0 or
        /// less leave the cache unchanged.
        /// </summary>
        private static void ClearSectionCache(int ownerUserID)
        {
            if (ownerUserID > 0)
                CacheManager.RemoveItemsByStartsWith(string.Format("MiniBlogSection:{0}", ownerUserID));
        }

        #endregion

    }
}

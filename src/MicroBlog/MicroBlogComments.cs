/*
 * Creates, deletes, audits and lists microblog comments, pairing each data provider call with
 * updates to cached copies. A single comment is cached under a per-ID key and read through
 * GetComment, which falls back to the provider on a miss and returns null for comments flagged as
 * deleted. Thread, user and sent-comment lists are cached as BlockPagingID blocks of IDs covering
 * the first CacheablePageCount pages, while later pages and admin searches query the provider each
 * time. Every list read turns IDs back into comments through PopulateMicroBlogCommentsFromIDs, so
 * each comment comes from its own cache entry. Create and delete raise MicroBlogEvents before and
 * after the provider call, and creation and auditing changes can also raise point-change events.
 */
using System.Collections.Generic;

using DalroNia.Common;
using DalroNia.Caching;

using Mbc = DalroNia.MicroBlog.MicroBlogComment;
using Exp = DalroNia.Caching.CachingExpirationTypes;

namespace DalroNia.MicroBlog
{
    public static class MicroBlogComments
    {
        #region CreateComment

        /// <summary>
        /// Inserts a new comment and, if the insert yields a positive CommentID, caches it and
        /// updates any cached lists and the cached thread that should show it.
        /// </summary>
        public static void CreateComment(MicroBlogComment comment)
        {
            // Web posts record the caller's IP address as their source; other post modes keep
            // whatever PostSource the caller set.
            if (comment.PostMode == PostModes.Web)
                comment.PostSource = Utils.WebUtils.IPAddress;

            // Stays null when the comment needs auditing, so a pending comment raises no point
            // event at creation.
            UserPointDirection? direction = null;
            if (Auditings.NeedAuditing(comment.UserID, AuditingItemKeys.Instance().MicroBlogComment()
                , AuditingStrictDegrees.CreateComment))
            {
                comment.AuditingStatus = AuditingStatuses.PendingApproval;
            }
            else
            {
                comment.AuditingStatus = AuditingStatuses.Approved;

                direction = UserPointDirection.Increase;
            }

            // Fires after the auditing status is chosen but before the insert, so handlers see the
            // final status but no CommentID yet.
            MicroBlogEvents.BeforeMicroBlogCommentChange(comment, ObjectState.Create);

            MicroBlogDataProvider.Instance().CreateComment(comment);
            // A CommentID of zero or less is taken as a failed insert, and nothing is cached and
            // no after-events fire.
            if (comment.CommentID > 0)
            {
                string cacheKey = GetCacheKey_SingleMicroBlogComment(comment.CommentID);
                CacheRepository.Add(cacheKey, comment, Exp.MicroBlogComment);


                // Only comments whose status is within the display scope of the microblog
                // application are added to cached lists or counted as replies, so pending comments
                // stay out of them.
                if (Auditings.IsInAllowScope(comment.AuditingStatus, ApplicationIDs.Instance().MicroBlog()))
                {
                    //thread comments
                    cacheKey = GetCacheKey_MicroBlogCommentsOfThread(comment.ThreadID);
                    BlockPagingID listCache = CacheRepository.Get(cacheKey, true) as BlockPagingID;
                    // A list that is not cached is left alone; the next read rebuilds it from the
                    // provider, which already holds the new comment.
                    if (listCache != null)
                    {
                        // Prepended so the cached block stays newest first.
                        listCache.InsertIntoFirst(comment.CommentID);
                        CacheRepository.AddOrReplace(cacheKey, listCache, Exp.MicroBlogCommentList);
                    }

                    // The sent-comments list is touched only when the commenter is not the thread
                    // owner.
                    if (comment.OwnerUserID != comment.UserID)
                    {
                        cacheKey = GetCacheKey_MicroBlogSendCommentsOfUser(comment.UserID);
                        listCache = CacheRepository.Get(cacheKey, true) as BlockPagingID;
                        if (listCache != null)
                        {
                            listCache.InsertIntoFirst(comment.CommentID);
                            CacheRepository.AddOrReplace(cacheKey, listCache, Exp.MicroBlogCommentList);
                        }
                    }

                    cacheKey = MicroBlogThreads.GetCacheKey_SingleMicroBlogThread(comment.ThreadID);
                    MicroBlogThread thread = CacheRepository.Get(cacheKey, false) as MicroBlogThread;
                    if (thread != null)
                    {
                        // Adjusts the cached thread in place; if the thread is not cached, its
                        // count comes from the provider on the next load.
                        thread.ReplyCount++;

                        CacheRepository.AddOrReplace(cacheKey, thread, Exp.MicroBlogComment);
                    }
                }


                MicroBlogEvents.AfterMicroBlogCommentChange(comment, ObjectState.Create);

                // Only a comment approved at creation has a direction, so only it raises the point
                // event here.
                if (direction != null)
                    MicroBlogEvents.AfterPointChangeOfMicroBlogComment(comment, ObjectState.Create, direction.Value);
            }
        }

        #endregion

        #region DeleteComment

        /// <summary>
        /// Deletes one at a time; IDs that are missing or already deleted are skipped by the
        /// single-ID overload.
        /// </summary>
        public static void DeleteComments(List<int> commentIDs)
        {
            foreach (int commentID in commentIDs)
            {
                DeleteComment(commentID);
            }
        }

        public static void DeleteComment(int commentID)
        {
            // Reads with isRealTime true so a comment already flagged as deleted returns null and
            // is not deleted twice.
            MicroBlogComment comment = GetComment(commentID, true);
            if (comment != null)
            {
                DeleteComment(comment);
            }
        }

        public static void DeleteComment(MicroBlogComment comment)
        {
            // Delete events surround the provider call, so before-handlers still see the row in
            // the database.
            MicroBlogEvents.BeforeMicroBlogCommentChange(comment, ObjectState.Delete);


            MicroBlogDataProvider.Instance().DeleteComment(comment.CommentID);

            MicroBlogEvents.AfterMicroBlogCommentChange(comment, ObjectState.Delete);

            // The flag is set before caching so that GetComment returns null for this entry
            // instead of reloading the row from the provider.
            comment.IsDeletedInDataBase = true;

            #region cache operate

            string cacheKey = GetCacheKey_SingleMicroBlogComment(comment.CommentID);
            // Keeps the flagged object under its key; list blocks may still hold the ID, but
            // PopulateMicroBlogCommentsFromIDs drops it because GetComment returns null.
            CacheRepository.MarkDeletion(cacheKey, comment, Exp.MicroBlogComment);

            Mbc cm = CacheRepository.Get(cacheKey, true) as Mbc;
            #endregion
        }

        #endregion

        #region UpdateCommentAuditingStatuses

        /// <summary>
        /// Raises point events for each comment, then writes the new status for all IDs in one
        /// provider call, then syncs the cached comments.
        /// </summary>
        public static void UpdateCommentAuditingStatuses(List<int> commentIDs
                        , AuditingStatuses auditingStatus)
        {
            foreach (int commentID in commentIDs)
            {
                MicroBlogComment comment = GetComment(commentID, true);
                if (comment != null)
                {
                    // Derived from the comment's current (old) status and the new one, so this
                    // loop must run before the cache sync overwrites the status; null means no
                    // point change.
                    UserPointDirection? direction = Auditings.ResolvePointChangeStatus(comment.AuditingStatus
                                            , auditingStatus);
                    if (direction != null)
                        MicroBlogEvents.AfterPointChangeOfMicroBlogComment(comment
                                        , ObjectState.Update, direction.Value);
                }
            }


            // Receives the full ID list, including IDs the first loop could not find.
            MicroBlogDataProvider.Instance().UpdateCommentAuditingStatuses(commentIDs, auditingStatus);

            #region cache sync

            foreach (int commentID in commentIDs)
            {
                // Re-reads each comment so the cached copy, not a stale local, receives the new
                // status.
                MicroBlogComment comment = GetComment(commentID, true);
                if (comment != null)
                {
                    comment.AuditingStatus = auditingStatus;

                    string cacheKey = GetCacheKey_SingleMicroBlogComment(comment.CommentID);
                    CacheRepository.AddOrReplace(cacheKey, comment, Exp.MicroBlogComment);
                }
            }


            #endregion



        }

        #endregion

        #region GetComment

        /// <summary>
        /// Cache-first lookup by ID; isRealTime is passed to the cache read.
        /// </summary>
        public static MicroBlogComment GetComment(int CommentID, bool isRealTime)
        {
            string key = GetCacheKey_SingleMicroBlogComment(CommentID);

            Mbc comment = CacheRepository.Get(key, isRealTime) as Mbc;
            if (comment == null)
            {
                comment = MicroBlogDataProvider.Instance().GetComment(CommentID);
                // On a miss the provider result is cached, whether or not a row was found.
                CacheRepository.Add(key, comment, Exp.MicroBlogComment);
            }

            // A comment flagged as deleted by DeleteComment is reported as absent.
            return comment == null ? null
                : comment.IsDeletedInDataBase ? null
                : comment;
        }

        #endregion

        #region GetTopCommentsOfThread

        /// <summary>
        /// Takes the first topNumber IDs from the thread's cached block and loads each comment.
        /// </summary>
        public static IList<MicroBlogComment> GetTopCommentsOfThread(int threadID
                                        , int topNumber, bool isRealTime)
        {
            return PopulateMicroBlogCommentsFromIDs(
                GetMicroBlogCommentsOfThreadBlock(threadID, true).GetTopIDs(topNumber), isRealTime);
        }

        /// <summary>
        /// Returns the thread's cached ID block, building it from the provider on a miss.
        /// </summary>
        private static BlockPagingID GetMicroBlogCommentsOfThreadBlock(int threadID, bool isRealTime)
        {
            string cacheKey = GetCacheKey_MicroBlogCommentsOfThread(threadID);

            BlockPagingID cachedIDs = CacheRepository.Get(cacheKey, isRealTime) as BlockPagingID;
            if (cachedIDs == null)
            {
                Application appMicroBlog = Applications.GetApplication(ApplicationIDs.Instance().MicroBlog());

                // Uses the same argument order as the paged calls below, so 1 and 50 request the
                // first 50 IDs in the publicly displayed auditing status.
                cachedIDs = MicroBlogDataProvider.Instance().GetCommentIDsOfThread(
                    threadID, appMicroBlog.AuditingStatusForPublicDisplay
                    , MicroBlogConfiguration.Instance().PrimaryMaxRecords, 1, 50);

                // Shares the thread list key with GetCommentsOfThread, so a block stored here is
                // what that method pages through until it expires.
                CacheRepository.Add(cacheKey, cachedIDs, Exp.MicroBlogCommentList);
            }

            return cachedIDs;
        }

        #endregion

        #region GetCommentsOfThread

        /// <summary>
        /// Pages through a thread's displayable comments, caching only the leading pages as one ID
        /// block.
        /// </summary>
        public static PagingDataSet<MicroBlogComment> GetCommentsOfThread(int threadID
                        , int pageIndex, bool isRealTime)
        {
            #region call provider

            string cacheKey = GetCacheKey_MicroBlogCommentsOfThread(threadID);

            int pageSize = MicroBlogConfiguration.Instance().CommentsPerPage;
            int cacheablePageCount = MicroBlogConfiguration.Instance().CacheablePageCount;


            List<int> commentIDs;
            BlockPagingID cachedIDs = null;
            // With CommentsPerPage 20 and CacheablePageCount 5, pages 1 to 5 are cut from one
            // cached block of 100 IDs, and page 6 queries the provider for just 20 IDs.
            if (pageIndex <= cacheablePageCount)
            {
                cachedIDs = CacheRepository.Get(cacheKey, true) as BlockPagingID;
                if (cachedIDs == null)
                {
                    cachedIDs = MicroBlogDataProvider.Instance().GetCommentIDsOfThread(
                                    threadID, Applications.GetApplication(ApplicationIDs.Instance().MicroBlog()
                                    ).AuditingStatusForPublicDisplay
                                    , MicroBlogConfiguration.Instance().PrimaryMaxRecords
                                    , 1
                                    , pageSize * cacheablePageCount);

                    CacheRepository.Add(cacheKey, cachedIDs, Exp.MicroBlogCommentList);
                }

                // Takes the requested page's IDs out of the cached block.
                commentIDs = cachedIDs.GetPagingIDs(pageSize, pageIndex);
            }
            else
            {
                // Pages past the cached range fetch only this page and are not cached.
                cachedIDs = MicroBlogDataProvider.Instance().GetCommentIDsOfThread(
                                    threadID, Applications.GetApplication(ApplicationIDs.Instance().MicroBlog()
                                    ).AuditingStatusForPublicDisplay
                                    , MicroBlogConfiguration.Instance().PrimaryMaxRecords
                                    , pageIndex
                                    , pageSize);

                // The provider already returned exactly this page, so all IDs are used.
                commentIDs = cachedIDs.GetAll();
            }


            IList<MicroBlogComment> comments = PopulateMicroBlogCommentsFromIDs(commentIDs, isRealTime);

            #endregion

            PagingDataSet<MicroBlogComment> pagedComments = new PagingDataSet<MicroBlogComment>(comments);
            pagedComments.PageIndex = pageIndex;
            pagedComments.PageSize = pageSize;
            // The total comes from the block in both branches, so paging controls see the full
            // count, not just the cached range.
            pagedComments.TotalRecords = cachedIDs.TotalRecords;

            return pagedComments;
        }

        #endregion

        #region GetMyComments

        /// <summary>
        /// Same cache-or-query paging as GetCommentsOfThread, but over comments of the given user
        /// under the user's own cache key.
        /// </summary>
        public static PagingDataSet<MicroBlogComment> GetMyComments(int userID, int pageIndex)
        {
            #region call provider

            string cacheKey = GetCacheKey_MicroBlogCommentsOfUser(userID);

            int pageSize = MicroBlogConfiguration.Instance().CommentsPerPage;
            int cacheablePageCount = MicroBlogConfiguration.Instance().CacheablePageCount;

            List<int> commentIDs;
            BlockPagingID cachedIDs = null;
            if (pageIndex <= cacheablePageCount)
            {
                cachedIDs = CacheRepository.Get(cacheKey, true) as BlockPagingID;
                if (cachedIDs == null)
                {
                    cachedIDs = MicroBlogDataProvider.Instance().GetCommentIDsOfUser(
                                    userID, Applications.GetApplication(ApplicationIDs.Instance().MicroBlog()
                                    ).AuditingStatusForPublicDisplay
                                    , MicroBlogConfiguration.Instance().PrimaryMaxRecords
                                    , 1
                                    , pageSize * cacheablePageCount);

                    CacheRepository.Add(cacheKey, cachedIDs, Exp.MicroBlogCommentList);
                }

                commentIDs = cachedIDs.GetPagingIDs(pageSize, pageIndex);
            }
            else
            {
                cachedIDs = MicroBlogDataProvider.Instance().GetCommentIDsOfUser(
                                    userID, Applications.GetApplication(ApplicationIDs.Instance().MicroBlog()
                                    ).AuditingStatusForPublicDisplay
                                    , MicroBlogConfiguration.Instance().PrimaryMaxRecords
                                    , pageIndex
                                    , pageSize);

                commentIDs = cachedIDs.GetAll();
            }


            // Loads comments with isRealTime false, unlike the thread and sent-comment lists.
            IList<MicroBlogComment> comments = PopulateMicroBlogCommentsFromIDs(commentIDs, false);

            #endregion

            PagingDataSet<MicroBlogComment> pagedComments = new PagingDataSet<MicroBlogComment>(comments);
            pagedComments.PageIndex = pageIndex;
            pagedComments.PageSize = pageSize;
            pagedComments.TotalRecords = cachedIDs.TotalRecords;

            return pagedComments;
        }

        #endregion

        #region GetMySendComments

        /// <summary>
        /// Same paging scheme over comments sent by the user; this provider call takes no auditing
        /// status argument.
        /// </summary>
        public static PagingDataSet<MicroBlogComment> GetMySendComments(int userID, int pageIndex)
        {
            #region call provider

            string cacheKey = GetCacheKey_MicroBlogSendCommentsOfUser(userID);

            int pageSize = MicroBlogConfiguration.Instance().CommentsPerPage;
            int cacheablePageCount = MicroBlogConfiguration.Instance().CacheablePageCount;

            List<int> commentIDs;
            BlockPagingID cachedIDs = null;
            if (pageIndex <= cacheablePageCount)
            {
                cachedIDs = CacheRepository.Get(cacheKey, true) as BlockPagingID;
                if (cachedIDs == null)
                {
                    cachedIDs = MicroBlogDataProvider.Instance().GetSendCommentIDsOfUser(userID
                                    , MicroBlogConfiguration.Instance().PrimaryMaxRecords
                                    , 1
                                    , pageSize * cacheablePageCount);

                    CacheRepository.Add(cacheKey, cachedIDs, Exp.MicroBlogCommentList);
                }

                commentIDs = cachedIDs.GetPagingIDs(pageSize, pageIndex);
            }
            else
            {
                cachedIDs = MicroBlogDataProvider.Instance().GetSendCommentIDsOfUser(userID
                                    , MicroBlogConfiguration.Instance().PrimaryMaxRecords
                                    , pageIndex
                                    , pageSize);

                commentIDs = cachedIDs.GetAll();
            }


            IList<MicroBlogComment> comments = PopulateMicroBlogCommentsFromIDs(commentIDs, true);

            #endregion

            PagingDataSet<MicroBlogComment> pagedComments = new PagingDataSet<MicroBlogComment>(comments);
            pagedComments.PageIndex = pageIndex;
            pagedComments.PageSize = pageSize;
            pagedComments.TotalRecords = cachedIDs.TotalRecords;

            return pagedComments;
        }

        #endregion

        #region GetCommentsForAdmin

        /// <summary>
        /// Admin search filtered by user, auditing status, body keywords and author; every call
        /// goes to the provider and nothing is cached.
        /// </summary>
        public static PagingDataSet<MicroBlogComment> GetCommentsForAdmin(int userID, AuditingStatusesForDisplay? auditingStatusForDisplay
                                , string bodyKeywords, string author
                                , int pageSize, int pageIndex)
        {
            //not cacheable

            BlockPagingID cachedIDs = MicroBlogDataProvider.Instance().GetCommentIDsForAdmin(
                userID, auditingStatusForDisplay, bodyKeywords, author
                , MicroBlogConfiguration.Instance().PrimaryMaxRecords
                , pageSize, pageIndex);

            IList<MicroBlogComment> comments = PopulateMicroBlogCommentsFromIDs(cachedIDs.GetAll(), true);

            PagingDataSet<MicroBlogComment> pagedComments = new PagingDataSet<MicroBlogComment>(comments);
            pagedComments.PageIndex = pageIndex;
            pagedComments.PageSize = pageSize;
            pagedComments.TotalRecords = cachedIDs.TotalRecords;

            return pagedComments;
        }

        #endregion

        /// <summary>
        /// Loads comments in ID order, dropping any that are missing or flagged as deleted, so the
        /// result can be shorter than the ID list.
        /// </summary>
        private static IList<MicroBlogComment> PopulateMicroBlogCommentsFromIDs(List<int> commentIDs, bool isRealTime)
        {
            IList<MicroBlogComment> comments = new List<MicroBlogComment>();

            MicroBlogComment comment;
            foreach (int commentID in commentIDs)
            {
                comment = GetComment(commentID, isRealTime);
                if (comment != null) comments.Add(comment);
            }

            return comments;
        }



        #region Cache Key Collection


        /// <summary>
        /// Key for a thread's cached comment ID block, shared by GetMicroBlogCommentsOfThreadBlock
        /// and GetCommentsOfThread.
        /// </summary>
        private static string GetCacheKey_MicroBlogCommentsOfThread(int threadID)
        {
            return "MicroBlogCommentsOfThread:" + threadID.ToString();
        }

        private static string GetCacheKey_MicroBlogCommentsOfUser(int userID)
        {
            return "MicroBlogCommentsOfUser:" + userID.ToString();
        }

        private static string GetCacheKey_MicroBlogSendCommentsOfUser(int userID)
        {
            return "MicroBlogSendCommentsOfUser:" + userID.ToString();
        }

        /// <summary>
        /// Key for one cached comment; every single-comment read and write goes through it.
        /// </summary>
        private static string GetCacheKey_SingleMicroBlogComment(int commentID)
        {
            return "MicroBlogCommentThread:" + commentID.ToString();
        }

        #endregion
    }

}

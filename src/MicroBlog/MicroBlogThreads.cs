/*
 * Manages microblog threads and the id lists around them (favorites, screen playlists, mentions,
 * forwards) on top of MicroBlogDataProvider and CacheRepository. Write methods call the provider
 * first. They then patch whichever cached id lists already exist, prepending, appending or
 * removing ids in place instead of evicting the entries. Read methods are cache-aside: they load
 * from the provider on a miss and store the result, and paged reads cache only the first
 * CacheablePageCount pages as one id block, querying the provider directly for deeper pages.
 * PopulateThreadsFromIDs turns id lists into threads through GetThread, which keeps one cache
 * entry per thread and hides threads flagged as deleted, while screen playback keeps a remaining
 * queue and a short played list in the cache that GetScreenItems advances.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using System.Xml.Serialization;

using DalroNia.Common;
using DalroNia.Utils;
using DalroNia.Caching;

namespace DalroNia.MicroBlog
{
    public static class MicroBlogThreads
    {
        #region Public Methods

        #region  Manage MicroBlogThreads

        /// <summary>
        /// Sets the auditing status, runs the before-change events, inserts the thread, and then,
        /// only if thread.ThreadID is positive after the insert, records mentions, fills or patches
        /// caches, updates the owner's summary data and fires the after-change and point events.
        /// When the id stays zero or negative, nothing after the provider call runs, so no cache
        /// entry or event reflects that insert.
        /// </summary>
        public static void CreateThread(MicroBlogThread thread)
        {
            //ClientIPAddress
            if (thread.PostMode == PostModes.Web)
                thread.PostSource = WebUtils.IPAddress;
            // Stays null for posts held for auditing, so no points are given at creation;
            // UpdateThreadAuditingStatuses decides the point change when the status later moves.
            UserPointDirection? direction = null;

            // 审核
            if (Auditings.NeedAuditing(
                    thread.UserID, AuditingItemKeys.Instance().MicroBlogThread(), AuditingStrictDegrees.UserLevel))
            {
                thread.AuditingStatus = AuditingStatuses.NeedToAudit;
            }
            else
            {
                thread.AuditingStatus = AuditingStatuses.Approved;
                // Posts that skip auditing earn points at once, but the point event is raised only
                // after a successful insert.
                direction = UserPointDirection.Add;
            }

            // 先解析出正文中引用的用户名ID，即使内容被过滤也会写入到数据库
            MicroBlogEvents.BeforeMicroBlogThreadChange(thread, ObjectState.Create);
            // The mention ids are collected before the insert but used only after it, because each
            // refer row needs the new ThreadID. The thread-change event runs before the
            // body-change event.
            List<int> referUserIDs = MicroBlogEvents.BeforeMicroBlogBodyChange(thread, ObjectState.Create);

            MicroBlogDataProvider.Instance().CreateThread(thread);

            if (thread.ThreadID > 0)
            {
                // One provider row per entry; the list is not de-duplicated here, so a user named
                // twice gets two calls.
                foreach (int userID in referUserIDs)
                {
                    CreateThreadReferUser(userID, thread.ThreadID);
                }

                // 更改相关缓存

                //single cache
                string key = GetCacheKey_SingleMicroBlogThread(thread.ThreadID);
                // Later GetThread calls find the new thread here instead of reading it back from
                // the provider.
                CacheRepository.Add(key, thread, CachingExpirationTypes.UntilChanged);

                //thread ids
                List<string> keys = new List<string>() { GetCacheKey_MyThreadIDs(thread.OwnerUserID, null), GetCacheKey_ThreadIDsOfTimeLine(thread.OwnerUserID, null, null) };

                // Both untyped lists (own threads, and timeline with no category) always get the
                // id; at most one typed pair is added, tested in the order Original, Photo, Video,
                // Music. For example an original post (OriginalThreadID 0) with a photo goes into
                // the Original lists only, while a forwarded post with a photo goes into the Photo
                // lists. Category-specific timeline lists are not touched.
                if (thread.OriginalThreadID <= 0)
                    keys.AddRange(new List<string>() { GetCacheKey_MyThreadIDs(thread.OwnerUserID, MicroBlogTypes.Original), GetCacheKey_ThreadIDsOfTimeLine(thread.OwnerUserID, MicroBlogTypes.Original, null) });
                else if (thread.HasPhoto)
                    keys.AddRange(new List<string>() { GetCacheKey_MyThreadIDs(thread.OwnerUserID, MicroBlogTypes.Photo), GetCacheKey_ThreadIDsOfTimeLine(thread.OwnerUserID, MicroBlogTypes.Photo, null) });
                else if (thread.HasVideo)
                    keys.AddRange(new List<string>() { GetCacheKey_MyThreadIDs(thread.OwnerUserID, MicroBlogTypes.Video), GetCacheKey_ThreadIDsOfTimeLine(thread.OwnerUserID, MicroBlogTypes.Video, null) });
                else if (thread.HasMusic)
                    keys.AddRange(new List<string>() { GetCacheKey_MyThreadIDs(thread.OwnerUserID, MicroBlogTypes.Music), GetCacheKey_ThreadIDsOfTimeLine(thread.OwnerUserID, MicroBlogTypes.Music, null) });

                BlockPagingID ids = null;
                foreach (string k in keys)
                {
                    // Only lists already in the cache are patched; an absent list is left to be
                    // loaded from the provider on its next read. InsertIntoFirst keeps the newest
                    // id at the front, the order GetNewThreadCount relies on.
                    ids = CacheRepository.Get(k, true) as BlockPagingID;
                    if (ids != null)
                    {
                        ids.InsertIntoFirst(thread.ThreadID);
                        CacheRepository.AddOrReplace(k, ids, CachingExpirationTypes.Short);
                    }
                }

                // 转发的微博
                List<int> screenIDs = CacheRepository.Get(GetCacheKey_ForwardMicroBlogs(thread.OwnerUserID), false) as List<int>;
                // This is the list IsForwarded searches; the value appended is ForwardedThreadID,
                // not the new thread's own id, and it is only updated when already cached.
                if (screenIDs != null)
                {
                    screenIDs.Add(thread.ForwardedThreadID);
                    CacheRepository.AddOrReplace(GetCacheKey_ForwardMicroBlogs(thread.OwnerUserID), screenIDs, CachingExpirationTypes.Short);
                }

                // 更改用户信息中的微博信息
                if (thread.OriginalThreadID <= 0)
                {
                    // Only original posts (OriginalThreadID <= 0) change the owner's summary: the
                    // most-recent fields point at this thread and ThreadCount goes up by one,
                    // after which the data is re-cached for an hour.
                    MicroBlogUserData userData = MicroBlogUserDatas.GetUserData(thread.OwnerUserID, true);
                    userData.MostRecentThreadBody = thread.UserDataBody;
                    userData.MostRecentThreadDate = thread.DateCreated;
                    userData.MostRecentThreadID = thread.ThreadID;
                    userData.ThreadCount += 1;
                    CacheRepository.AddOrReplace(MicroBlogUserDatas.GetCacheKey_MicroBlogUserData(thread.OwnerUserID), userData, CachingExpirationTypes.Within1Hour);
                }

                // 引发变更事件
                MicroBlogEvents.AfterMicroBlogThreadChange(thread, ObjectState.Create);



                // 用户点数修改
                if (direction != null)
                    MicroBlogEvents.AfterPointChangeOfMicroBlogThread(
                        thread, ObjectState.Create, (UserPointDirection)direction);
            }
        }

        /// <summary>
        /// Deletes one id at a time through DeleteThread(int), so each gets its own events, point
        /// deduction and cache updates; ids that no longer resolve to a thread are skipped.
        /// </summary>
        public static void DeleteThreads(List<Int32> threadIDs)
        {
            foreach (int threadID in threadIDs)
            {
                DeleteThread(threadID);
            }
        }

        public static void DeleteThread(int threadID)
        {
            // Reads with isRealTime true; GetThread returns null for unknown ids and for threads
            // already flagged deleted, so a second delete of the same id does nothing.
            MicroBlogThread thread = GetThread(threadID, true);
            if (thread != null)
                DeleteThread(thread);
        }

        /// <summary>
        /// The steps run in a fixed order: before-event, database delete, point deduction,
        /// after-event, summary refresh, and the cache deletion flag last. Because the flag is set
        /// last, GetThread still returns this thread during the summary refresh below.
        /// </summary>
        public static void DeleteThread(MicroBlogThread thread)
        {
            MicroBlogEvents.BeforeMicroBlogThreadChange(thread, ObjectState.Delete);

            MicroBlogDataProvider.Instance().DeleteThread(thread.ThreadID);

            // 如果审核状态为驳回或需要审核则点数为0
            if (thread.AuditingStatus == AuditingStatuses.Approved
                || thread.AuditingStatus == AuditingStatuses.Edited)
            {
                // Only approved or edited threads had points awarded, so only they are deducted.
                MicroBlogEvents.AfterPointChangeOfMicroBlogThread(
                    thread, ObjectState.Delete, UserPointDirection.Deduct);
            }

            MicroBlogEvents.AfterMicroBlogThreadChange(thread, ObjectState.Delete);

            // 更改用户信息中的动态信息
            PagingDataSet<MicroBlogThread> mthreads = GetThreads(
                thread.OwnerUserID, null, 1, true);
            // Takes the record at index 1 of the owner's first public page, skipping index 0,
            // which can still be the thread being deleted since its flag is not yet set. With
            // fewer than two records the most-recent fields keep their old values.
            MicroBlogUserData userData = MicroBlogUserDatas.GetUserData(
                thread.OwnerUserID, true);
            if (userData != null && mthreads != null && mthreads.Records.Count > 1)
            {
                MicroBlogThread mthread = mthreads.Records.ElementAt(1);
                if (mthread != null)
                {
                    userData.MostRecentThreadBody = mthread.Body;
                    userData.MostRecentThreadDate = mthread.DateCreated;
                    userData.MostRecentThreadID = mthread.ThreadID;
                }
            }
            // userData is written back with a one-hour expiry whether or not its fields changed.
            CacheRepository.AddOrReplace(
                MicroBlogUserDatas.GetCacheKey_MicroBlogUserData(thread.OwnerUserID),
                userData, CachingExpirationTypes.Within1Hour);

            // The object is flagged before MarkDeletion receives it; GetThread returns null for
            // any thread whose IsDeletedInDataBase is set.
            thread.IsDeletedInDataBase = true;
            CacheRepository.MarkDeletion(
                GetCacheKey_SingleMicroBlogThread(thread.ThreadID),
                thread, CachingExpirationTypes.UntilChanged);
        }

        /// <summary>
        /// Two passes around one batch update. The first pass reads each thread's current status
        /// before anything changes it and asks ResolvePointChangeStatus whether the move adds
        /// points, deducts them or neither. After the provider updates all ids at once, the second
        /// pass writes the new status onto the thread object, fires the after-change event and
        /// stores it again. Ids that do not resolve to a thread are skipped by both passes but are
        /// still sent to the provider.
        /// </summary>
        public static void UpdateThreadAuditingStatuses(
            List<int> threadIDs, AuditingStatuses auditingStatus)
        {
            int threadID;
            MicroBlogThread thread;
            UserPointDirection? direction;
            string cacheKey;
            foreach (int threadID_ in threadIDs)
            {
                threadID = threadID_;
                thread = GetThread(threadID, true);
                if (thread != null)
                {
                    direction = Auditings.ResolvePointChangeStatus(
                        thread.AuditingStatus, auditingStatus);
                    // A null direction means this status change carries no point change.
                    if (direction != null)
                        MicroBlogEvents.AfterPointChangeOfMicroBlogThread(
                            thread, ObjectState.Update, (UserPointDirection)direction);
                }
            }

            MicroBlogDataProvider.Instance().UpdateThreadAuditingStatuses(
                threadIDs, auditingStatus);

            foreach (int threadID_ in threadIDs)
            {
                threadID = threadID_;
                thread = GetThread(threadID, true);
                if (thread != null)
                {
                    // The status is written only here, after the first pass, which is what lets
                    // the first pass compare against the old value.
                    thread.AuditingStatus = auditingStatus;
                    MicroBlogEvents.AfterMicroBlogThreadChange(
                        thread, ObjectState.Update);

                    cacheKey = GetCacheKey_SingleMicroBlogThread(thread.ThreadID);
                    CacheRepository.AddOrReplace(
                        cacheKey, thread, CachingExpirationTypes.UntilChanged);
                }
            }
        }

        #endregion


        #region Manage MicroBlogFavorite

        /// <summary>
        /// Database first, then two cached lists are patched if present: the paged block gets the
        /// id at the front for GetFavoriteThreads, and the full list gets it at the end for
        /// IsFavorite. Nothing checks for an existing favorite, so a repeated call adds the id
        /// again to whichever lists are cached.
        /// </summary>
        public static void CreateFavorite(int userID, int threadID)
        {
            MicroBlogDataProvider.Instance().CreateFavorite(userID, threadID);

            string key = GetCacheKey_FavoriteMicroBlogs(userID);
            BlockPagingID ids = CacheRepository.Get(key, true) as BlockPagingID;
            if (ids != null)
            {
                ids.InsertIntoFirst(threadID);
                CacheRepository.AddOrReplace(key, ids, CachingExpirationTypes.Short);
            }

            key = GetCacheKey_AllFavoriteMicroBlogs(userID);
            List<int> tids = CacheRepository.Get(key, true) as List<int>;
            if (tids != null)
            {
                tids.Add(threadID);
                CacheRepository.AddOrReplace(key, tids, CachingExpirationTypes.Short);
            }
        }

        /// <summary>
        /// Mirrors CreateFavorite. BlockPagingID.Remove is called whenever the block is cached; the
        /// full list is rewritten only when it holds the id, and List.Remove drops just the first
        /// occurrence.
        /// </summary>
        public static void DeleteFavorite(int userID, int threadID)
        {
            MicroBlogDataProvider.Instance().DeleteFavorite(userID, threadID);

            string key = GetCacheKey_FavoriteMicroBlogs(userID);
            BlockPagingID ids = CacheRepository.Get(key, true) as BlockPagingID;
            if (ids != null)
            {
                ids.Remove(threadID);
                CacheRepository.AddOrReplace(key, ids, CachingExpirationTypes.Short);
            }

            key = GetCacheKey_AllFavoriteMicroBlogs(userID);
            List<int> tids = CacheRepository.Get(key, true) as List<int>;
            if (tids != null && tids.Contains(threadID))
            {
                tids.Remove(threadID);
                CacheRepository.AddOrReplace(key, tids, CachingExpirationTypes.Short);
            }
        }

        #endregion

        #region Manage MicroBlogFavoriteOfScreen

        /// <summary>
        /// Unlike CreateFavorite, the block is re-sorted after the insert, so the id's final
        /// position comes from Sort(true) rather than from being placed first. The key includes
        /// serialNumber, so only that one list is patched.
        /// </summary>
        public static void CreateFavoriteOfScreen(int screenID, int serialNumber, int threadID)
        {
            MicroBlogDataProvider.Instance().CreateFavoriteOfScreen(screenID, serialNumber, threadID);
            string key = GetCacheKey_GetThreadsOfScreenFavorite(screenID, serialNumber);
            BlockPagingID ids = CacheRepository.Get(key, true) as BlockPagingID;
            if (ids != null)
            {
                ids.InsertIntoFirst(threadID);
                ids.Sort(true);
                CacheRepository.AddOrReplace(key, ids, CachingExpirationTypes.Short);
            }
        }

        public static void DeleteFavoriteOfScreen(int screenID, int serialNumber, int threadID)
        {
            // The provider call takes no serialNumber, but the cache key does, so only the list
            // cached for the given serialNumber loses the id.
            MicroBlogDataProvider.Instance().DeleteFavoriteOfScreen(screenID, threadID);

            string key = GetCacheKey_GetThreadsOfScreenFavorite(screenID, serialNumber);
            BlockPagingID ids = CacheRepository.Get(key, true) as BlockPagingID;
            if (ids != null)
            {
                ids.Remove(threadID);
                CacheRepository.AddOrReplace(key, ids, CachingExpirationTypes.Short);
            }
        }
        /// <summary>
        /// 删除一页的聚合微博
        /// </summary>
        /// <param name="screenID">聚合id</param>
        /// <param name="threadIDs">聚合微博id组</param>
        public static void DeleteFavoriteOfScreen(int screenID, int serialNumber, List<int> threadIDs)
        {
            // A null list does nothing; otherwise each id goes through the single-id overload with
            // its own provider call.
            if (threadIDs != null)
            {
                foreach (int threadID in threadIDs)
                {
                    DeleteFavoriteOfScreen(screenID, serialNumber, threadID);
                }
            }
        }

        #endregion


        #region Manage MicroBlogsOfScreen

        public static void CreateMicroBlogsOfScreen(int threadID, int screenID)
        {
            // Non-positive ids are ignored rather than sent to the provider.
            if (threadID > 0)
                CreateMicroBlogsOfScreen(new List<int>() { threadID }, screenID);
        }

        /// <summary>
        /// Deleted or missing threads are removed from threadIDs in place, so the caller's list
        /// changes. The provider returns one ScreenItem per stored entry; those items are appended
        /// to the end of the remaining play queue, which is created when absent, and to the
        /// all-items list only when that list is cached.
        /// </summary>
        public static void CreateMicroBlogsOfScreen(List<int> threadIDs, int screenID)
        {
            // 过滤被删的微博
            threadIDs.RemoveAll(n => GetThread(n, false) == null);
            List<ScreenItem> itemIDs = MicroBlogDataProvider.Instance().CreateMicroBlogsOfScreen(threadIDs, screenID);

            string screenCacheKey = GetCacheKey_GetScreenPlays(screenID);
            List<ScreenItem> screenItems = CacheRepository.Get(screenCacheKey, true) as List<ScreenItem>;
            if (screenItems == null)
            {
                screenItems = new List<ScreenItem>();
            }
            //无缓存时建立 还未播放的缓存
            if (screenItems.Count <= 0)
            {
                // Runs only when the queue was missing or empty; if a played list is cached and is
                // empty, that empty list is stored again with Immediate expiry, and a non-empty
                // played list is left alone.
                string playKey = GetCacheKey_PlayedItems(screenID);
                List<ScreenItem> playedItems = CacheRepository.Get(playKey, true) as List<ScreenItem>;
                if (playedItems != null)
                {
                    //已播放过，则缓存不存在，但数据库播放列表里可以去重，但缓存无法过滤重复（建立已播放缓存）
                    if (playedItems.Count <= 0)
                    {
                        playedItems.Clear();

                        //缓存建立
                        CacheRepository.AddOrReplace(playKey, playedItems, CachingExpirationTypes.Immediate);
                    }

                }
            }
            // New entries join the end of the queue, so they play after everything already
            // waiting.
            screenItems.AddRange(itemIDs);
            //缓存替换
            CacheRepository.AddOrReplace(screenCacheKey, screenItems, CachingExpirationTypes.Immediate);


            // GetThreadsOfScreen
            string key = GetCacheKey_GetAllThreadIDsOfScreen(screenID);
            List<ScreenItem> list = CacheRepository.Get(key, true) as List<ScreenItem>;
            if (list != null)
            {
                list.AddRange(itemIDs);
                CacheRepository.Add(key, list, CachingExpirationTypes.Short);
            }
        }

        public static void DeleteMicroBlogsOfScreen(int itemID, int screenID)
        {
            if (itemID > 0)
                DeleteMicroBlogsOfScreen(new List<int>() { itemID }, screenID);
        }

        /// <summary>
        /// itemIDs here are ScreenItem.ItemID values, not thread ids. After the database delete,
        /// matching entries are removed from the remaining queue and from the played list, each
        /// only when it is cached.
        /// </summary>
        public static void DeleteMicroBlogsOfScreen(List<int> itemIDs, int screenID)
        {
            MicroBlogDataProvider.Instance().DeleteMicroBlogsOfScreen(
                itemIDs, screenID);

            string key = GetCacheKey_GetScreenPlays(screenID);
            List<ScreenItem> ids = CacheRepository.Get(key, true) as List<ScreenItem>;
            if (ids != null)
            {
                ids.RemoveAll(n => itemIDs.Contains(n.ItemID));
                CacheRepository.AddOrReplace(key, ids, CachingExpirationTypes.Immediate);
            }

            List<ScreenItem> ids2 = CacheRepository.Get(GetCacheKey_PlayedItems(screenID), true) as List<ScreenItem>;
            if (ids2 != null)
            {
                ids2.RemoveAll(n => itemIDs.Contains(n.ItemID));
                CacheRepository.AddOrReplace(GetCacheKey_PlayedItems(screenID), ids2, CachingExpirationTypes.Immediate);
            }
        }

        //插入一个微博
        public static void InsertMicroBlogOfScreen(int screenID, int threadID)
        {
            // Puts one thread at the head of the queue so it plays next. lastThreadID is the
            // ThreadID of the current head, or 0 when the queue is missing or empty, and the
            // provider returns the new item id. Example: queue [A, B] with A's ThreadID 40 sends
            // 40 to the provider, and the queue becomes [new, A, B]. Unlike
            // CreateMicroBlogsOfScreen, both the queue and the all-items list are created here
            // when absent.
            string key = GetCacheKey_GetScreenPlays(screenID);
            List<ScreenItem> ids = CacheRepository.Get(key, true) as List<ScreenItem>;

            int lastThreadID = 0;
            int itemID = 0;
            if (ids != null && ids.Count > 0)
                lastThreadID = ids.First().ThreadID;

            //无缓存时播放列表时建立 还未播放的缓存
            if (ids == null || ids.Count <= 0)
            {
                string playKey = GetCacheKey_PlayedItems(screenID);
                List<ScreenItem> playedItems = CacheRepository.Get(playKey, true) as List<ScreenItem>;
                if (playedItems != null)
                {
                    //已播放过，则缓存不存在，但数据库播放列表里可以去重，但缓存无法过滤重复（建立已播放缓存）
                    if (playedItems.Count <= 0)
                    {
                        playedItems.Clear();

                        //缓存建立
                        CacheRepository.AddOrReplace(playKey, playedItems, CachingExpirationTypes.Immediate);
                    }

                }
            }

            //数据库保存并增加新的item记录
            itemID = MicroBlogDataProvider.Instance().InsertMicroBlogsOfScreen(threadID, lastThreadID, screenID);

            ScreenItem item = new ScreenItem();
            item.ThreadID = threadID;
            item.ItemID = itemID;
            if (ids == null)
                ids = new List<ScreenItem>();
            ids.Insert(0, item);//将记录缓存中，insert方法放在第一个
            CacheRepository.AddOrReplace(key, ids, CachingExpirationTypes.Immediate);

            // GetThreadsOfScreen
            key = GetCacheKey_GetAllThreadIDsOfScreen(screenID);
            List<ScreenItem> list = CacheRepository.Get(key, true) as List<ScreenItem>;
            if (list == null)
            { 
                list = new List<ScreenItem>();
            }
            list.Insert(0, item);
            CacheRepository.AddOrReplace(key, list, CachingExpirationTypes.Short);
        }

        #endregion


        #region Get MicroBlogThreads

        /// <summary>
        /// Cache-aside by thread id. On a miss the thread is loaded from the provider, run through
        /// BeforeMicroBlogBodyChange with ObjectState.Create, and cached until changed. From either
        /// source, a null thread or one flagged IsDeletedInDataBase yields null, which is how
        /// deleted and missing ids drop out of every list built by PopulateThreadsFromIDs.
        /// </summary>
        public static MicroBlogThread GetThread(int threadID, bool isRealTime)
        {
            string key = GetCacheKey_SingleMicroBlogThread(threadID);
            MicroBlogThread mthread = CacheRepository.Get(key, isRealTime) as MicroBlogThread;
            if (mthread == null)
            {
                mthread = MicroBlogDataProvider.Instance().GetThread(threadID);
                MicroBlogEvents.BeforeMicroBlogBodyChange(mthread, ObjectState.Create);
                CacheRepository.Add(key, mthread, CachingExpirationTypes.UntilChanged);
            }

            return mthread == null ? null : mthread.IsDeletedInDataBase ? null : mthread;
        }

        /// <summary>
        /// The owner's own list, fetched with no auditing filter. Pages up to CacheablePageCount
        /// come from one cached block, loaded as page 1 with room for threadsPerPage *
        /// CacheablePageCount ids and sliced by GetPagingIDs; deeper pages query the provider for
        /// that page alone and are not cached. Example: 20 per page and 5 cacheable pages give a
        /// 100-id block from which page 3 is sliced, while page 6 goes to the provider with page
        /// size 20. TotalRecords comes from the id set, not from the number of threads returned.
        /// </summary>
        public static PagingDataSet<MicroBlogThread> GetMyThreads(
            int ownerUserID, MicroBlogTypes? type, int pageIndex)
        {
            int cacheablePageCount = MicroBlogConfiguration.Instance().CacheablePageCount;
            int threadsPerPage = MicroBlogConfiguration.Instance().ThreadsPerPage;

            List<int> tids = null;
            BlockPagingID ids = null;

            if (pageIndex <= cacheablePageCount)
            {
                string key = GetCacheKey_MyThreadIDs(ownerUserID, type);
                ids = CacheRepository.Get(key, true) as BlockPagingID;
                if (ids == null)
                {
                    ids = MicroBlogDataProvider.Instance().GetThreadIDs(
                        ownerUserID, type, null, true,
                        MicroBlogConfiguration.Instance().PrimaryMaxRecords,
                        threadsPerPage * cacheablePageCount, 1);
                    CacheRepository.Add(key, ids, CachingExpirationTypes.Short);
                }
                tids = ids.GetPagingIDs(threadsPerPage, pageIndex);
            }
            else
            {
                ids = MicroBlogDataProvider.Instance().GetThreadIDs(
                    ownerUserID, type, null, true,
                    MicroBlogConfiguration.Instance().PrimaryMaxRecords,
                    threadsPerPage, pageIndex);
                tids = ids.GetAll();
            }

            IList<MicroBlogThread> mthreads = PopulateThreadsFromIDs(tids, true);

            return new PagingDataSet<MicroBlogThread>(mthreads)
            {
                PageIndex = pageIndex,
                PageSize = threadsPerPage,
                TotalRecords = ids.TotalRecords
            };
        }

        /// <summary>
        /// Same paging scheme as GetMyThreads, but filtered by the application's public auditing
        /// status and cached under the owner key plus ":Public", so the public list never shares an
        /// entry with the owner's unfiltered one. CreateThread patches only the unsuffixed key, so
        /// a new thread reaches this list when the entry is next loaded from the provider.
        /// </summary>
        public static PagingDataSet<MicroBlogThread> GetThreads(
            int ownerUserID, MicroBlogTypes? type, int pageIndex, bool isRealTime)
        {
            int cacheablePageCount = MicroBlogConfiguration.Instance().CacheablePageCount;
            int threadsPerPage = MicroBlogConfiguration.Instance().ThreadsPerPage;

            List<int> tids = null;
            BlockPagingID ids = null;

            if (pageIndex <= cacheablePageCount)
            {
                string key = GetCacheKey_MyThreadIDs(ownerUserID, type) + ":Public";
                ids = CacheRepository.Get(key, isRealTime) as BlockPagingID;
                if (ids == null)
                {
                    ids = MicroBlogDataProvider.Instance().GetThreadIDs(
                        ownerUserID, type, Applications.GetApplication(
                            ApplicationIDs.Instance().MicroBlog()).AuditingStatusForPublicDisplay,
                        false, MicroBlogConfiguration.Instance().PrimaryMaxRecords,
                        threadsPerPage * cacheablePageCount, 1);
                    CacheRepository.Add(key, ids, CachingExpirationTypes.Short);
                }
                tids = ids.GetPagingIDs(threadsPerPage, pageIndex);
            }
            else
            {
                ids = MicroBlogDataProvider.Instance().GetThreadIDs(
                    ownerUserID, type, Applications.GetApplication(
                        ApplicationIDs.Instance().MicroBlog()).AuditingStatusForPublicDisplay,
                    false, MicroBlogConfiguration.Instance().PrimaryMaxRecords,
                    threadsPerPage, pageIndex);
                tids = ids.GetAll();
            }

            IList<MicroBlogThread> mthreads = PopulateThreadsFromIDs(tids, isRealTime);

            return new PagingDataSet<MicroBlogThread>(mthreads)
            {
                PageIndex = pageIndex,
                PageSize = threadsPerPage,
                TotalRecords = ids.TotalRecords
            };
        }

        /// <summary>
        /// Same paging scheme over the timeline, keyed by owner, type and category. The key is the
        /// one CreateThread patches for a null category and the one GetThreadIDsOfTimeLine reads,
        /// so all three share the cached block.
        /// </summary>
        public static PagingDataSet<MicroBlogThread> GetThreadsOfTimeLine(
            int ownerUserID, MicroBlogTypes? type, int? categoryID,
            int pageIndex, bool isRealTime)
        {
            int cacheablePageCount = MicroBlogConfiguration.Instance().CacheablePageCount;
            int threadsPerPage = MicroBlogConfiguration.Instance().ThreadsPerPage;

            List<int> tids = null;
            BlockPagingID ids = null;

            if (pageIndex <= cacheablePageCount)
            {
                string key = GetCacheKey_ThreadIDsOfTimeLine(
                    ownerUserID, type, categoryID);
                ids = CacheRepository.Get(key, isRealTime) as BlockPagingID;
                if (ids == null)
                {
                    ids = MicroBlogDataProvider.Instance().GetThreadIDsiOfTimeLine(
                        ownerUserID, type, categoryID,
                        false, MicroBlogConfiguration.Instance().PrimaryMaxRecords,
                        threadsPerPage * cacheablePageCount, 1);
                    CacheRepository.Add(key, ids, CachingExpirationTypes.Short);
                }
                tids = ids.GetPagingIDs(threadsPerPage, pageIndex);
            }
            else
            {
                ids = MicroBlogDataProvider.Instance().GetThreadIDsiOfTimeLine(
                    ownerUserID, type, categoryID,
                    false, MicroBlogConfiguration.Instance().PrimaryMaxRecords,
                    threadsPerPage, pageIndex);
                tids = ids.GetAll();
            }

            IList<MicroBlogThread> mthreads = PopulateThreadsFromIDs(tids, isRealTime);

            return new PagingDataSet<MicroBlogThread>(mthreads)
            {
                PageIndex = pageIndex,
                PageSize = threadsPerPage,
                TotalRecords = ids.TotalRecords
            };
        }

        /// <summary>
        /// Returns the whole cached timeline block instead of one page; GetNewThreadCount and
        /// GetNewThreads search it by position. On a miss it loads the same block size as
        /// GetThreadsOfTimeLine but forwards isRealTime to the provider where that method passes
        /// false.
        /// </summary>
        public static BlockPagingID GetThreadIDsOfTimeLine(
            int ownerUserID, MicroBlogTypes? type, int? categoryID, bool isRealTime)
        {
            int cacheablePageCount = MicroBlogConfiguration.Instance().CacheablePageCount;
            int threadsPerPage = MicroBlogConfiguration.Instance().ThreadsPerPage;

            BlockPagingID ids = null;

            string key = GetCacheKey_ThreadIDsOfTimeLine(ownerUserID, type, categoryID);
            ids = CacheRepository.Get(key, isRealTime) as BlockPagingID;
            if (ids == null)
            {
                ids = MicroBlogDataProvider.Instance().GetThreadIDsiOfTimeLine(
                    ownerUserID, type, categoryID,
                    isRealTime, MicroBlogConfiguration.Instance().PrimaryMaxRecords,
                    threadsPerPage * cacheablePageCount, 1);
                CacheRepository.Add(key, ids, CachingExpirationTypes.Short);
            }

            return ids;
        }

        #endregion


        /// <summary>
        /// Not cached: every call queries the provider for exactly one page with the given filters.
        /// </summary>
        public static PagingDataSet<MicroBlogThread> GetThreadsForAdmin(
            int pageSize, int pageIndex, AuditingStatusesForDisplay? auditingStatusForDisplay,
            string bodyKeywords, string author, int userID)
        {
            BlockPagingID ids = MicroBlogDataProvider.Instance().GetThreadIDsForAdmin(
                userID, auditingStatusForDisplay, bodyKeywords,
                author, MicroBlogConfiguration.Instance().PrimaryMaxRecords,
                pageSize, pageIndex);

            IList<MicroBlogThread> mthreads = PopulateThreadsFromIDs(
                ids.GetAll(), true);

            return new PagingDataSet<MicroBlogThread>(mthreads)
            {
                PageIndex = pageIndex,
                PageSize = pageSize,
                TotalRecords = ids.TotalRecords
            };
        }

        /// <summary>
        /// Same paging scheme as GetMyThreads over threads that mention userID, filtered for public
        /// display. Its cache key is built inline, and CreateThreadReferUser writes only to the
        /// provider, so new mentions appear after this entry is next loaded.
        /// </summary>
        public static PagingDataSet<MicroBlogThread> GetReferMeThreads(
            int userID, int pageIndex)
        {
            int cacheablePageCount = MicroBlogConfiguration.Instance().CacheablePageCount;
            int threadsPerPage = MicroBlogConfiguration.Instance().ThreadsPerPage;

            List<int> tids = null;
            BlockPagingID ids = null;

            if (pageIndex <= cacheablePageCount)
            {
                string key = "MicroBlogReferMe:U-" + userID.ToString();

                ids = CacheRepository.Get(key, true) as BlockPagingID;
                if (ids == null)
                {
                    ids = MicroBlogDataProvider.Instance().GetReferUserThreadIDs(
                       userID,
                        Applications.GetApplication(
                            ApplicationIDs.Instance().MicroBlog()).AuditingStatusForPublicDisplay,
                        MicroBlogConfiguration.Instance().PrimaryMaxRecords,
                        threadsPerPage * cacheablePageCount, 1);
                    CacheRepository.Add(key, ids, CachingExpirationTypes.Short);
                }
                tids = ids.GetPagingIDs(threadsPerPage, pageIndex);
            }
            else
            {
                ids = MicroBlogDataProvider.Instance().GetReferUserThreadIDs(
                    userID,
                    Applications.GetApplication(
                        ApplicationIDs.Instance().MicroBlog()).AuditingStatusForPublicDisplay,
                    MicroBlogConfiguration.Instance().PrimaryMaxRecords,
                    threadsPerPage, pageIndex);
                tids = ids.GetAll();
            }

            IList<MicroBlogThread> mthreads = PopulateThreadsFromIDs(tids, true);

            return new PagingDataSet<MicroBlogThread>(mthreads)
            {
                PageIndex = pageIndex,
                PageSize = threadsPerPage,
                TotalRecords = ids.TotalRecords
            };
        }

        /// <summary>
        /// One site-wide list sorted by sortBy, capped at SecondaryMaxRecords and cached with
        /// Immediate expiry; every page is sliced from it. The key string is identical to the one
        /// in GetSortThreadIDs, so both methods share one entry.
        /// </summary>
        public static PagingDataSet<MicroBlogThread> GetPagingThreadsSortBy(
            MicroBlogThreadSortBy sortBy, int pageSize, int pageIndex)
        {
            string key = string.Format("MicroBlogThreadIDsSortBy::S-{0}", (int)sortBy);

            BlockPagingID ids = CacheRepository.Get(key, false) as BlockPagingID;
            if (ids == null)
            {
                ids = MicroBlogDataProvider.Instance().GetThreadIDsSortBy(
                    sortBy, null,
                    Applications.GetApplication(
                        ApplicationIDs.Instance().MicroBlog()).AuditingStatusForPublicDisplay,
                    MicroBlogConfiguration.Instance().SecondaryMaxRecords);
                CacheRepository.Add(key, ids, CachingExpirationTypes.Immediate);
            }

            IList<MicroBlogThread> mthreads = PopulateThreadsFromIDs(
                ids.GetPagingIDs(pageSize, pageIndex), false);

            return new PagingDataSet<MicroBlogThread>(mthreads)
            {
                PageIndex = pageIndex,
                PageSize = pageSize,
                TotalRecords = ids.TotalRecords
            };
        }

        /// <summary>
        /// The key adds dateScopes; string.Format writes null as an empty string, so a null scope
        /// gives a key ending in "D-", distinct from the unscoped paging key. A null topNumber
        /// takes the first 10 ids.
        /// </summary>
        public static IList<MicroBlogThread> GetTopThreadsSortBy(
            MicroBlogThreadSortBy sortBy, int? topNumber, int? dateScopes)
        {
            string key = string.Format("MicroBlogThreadIDsSortBy::S-{0}:D-{1}", (int)sortBy, dateScopes);

            BlockPagingID ids = CacheRepository.Get(key, false) as BlockPagingID;
            if (ids == null)
            {
                ids = MicroBlogDataProvider.Instance().GetThreadIDsSortBy(
                    sortBy, dateScopes,
                    Applications.GetApplication(
                        ApplicationIDs.Instance().MicroBlog()).AuditingStatusForPublicDisplay,
                    MicroBlogConfiguration.Instance().SecondaryMaxRecords);
                CacheRepository.Add(key, ids, CachingExpirationTypes.Immediate);
            }

            return PopulateThreadsFromIDs(ids.GetTopIDs(topNumber ?? 10), false);
        }

        #region 聚合

        //获取聚合微博id组
        public static PagingDataSet<MicroBlogThread> GetThreadsOfScreen(int screenID, int pageIndex)
        {
            // Same two-tier paging over the screen's threads. This key is separate from the queue
            // and all-items keys that CreateMicroBlogsOfScreen and InsertMicroBlogOfScreen patch,
            // so new entries reach it when the entry is reloaded.
            int cacheablePageCount = MicroBlogConfiguration.Instance().CacheablePageCount;
            int threadsPerPage = MicroBlogConfiguration.Instance().ThreadsPerPage;

            List<int> tids = null;
            BlockPagingID ids = null;

            if (pageIndex <= cacheablePageCount)
            {
                string key = GetCacheKey_GetThreadsOfScreen(screenID);
                ids = CacheRepository.Get(key, true) as BlockPagingID;
                if (ids == null)
                {
                    ids = MicroBlogDataProvider.Instance().GetThreadIDsOfScreen(screenID, true,
                        MicroBlogConfiguration.Instance().PrimaryMaxRecords,
                        threadsPerPage * cacheablePageCount, 1);
                    CacheRepository.Add(key, ids, CachingExpirationTypes.Short);
                }
                tids = ids.GetPagingIDs(threadsPerPage, pageIndex);
            }
            else
            {
                ids = MicroBlogDataProvider.Instance().GetThreadIDsOfScreen(screenID, true,
                        MicroBlogConfiguration.Instance().PrimaryMaxRecords,
                        threadsPerPage, pageIndex);
                tids = ids.GetAll();
            }

            IList<MicroBlogThread> mthreads = PopulateThreadsFromIDs(tids, true);

            return new PagingDataSet<MicroBlogThread>(mthreads)
            {
                PageIndex = pageIndex,
                PageSize = threadsPerPage,
                TotalRecords = ids.TotalRecords
            };
        }
        //获取一页的聚合微博
        public static PagingDataSet<MicroBlogThread> GetThreadsOfScreenFavorite(int screenID, int serialNumber, int pageIndex)
        {
            // Same paging scheme keyed by screen and serialNumber; CreateFavoriteOfScreen and
            // DeleteFavoriteOfScreen patch this same key.
            int cacheablePageCount = MicroBlogConfiguration.Instance().CacheablePageCount;
            int threadsPerPage = MicroBlogConfiguration.Instance().ThreadsPerPage;

            List<int> tids = null;
            BlockPagingID ids = null;

            if (pageIndex <= cacheablePageCount)
            {
                string key = GetCacheKey_GetThreadsOfScreenFavorite(screenID, serialNumber);
                ids = CacheRepository.Get(key, true) as BlockPagingID;
                if (ids == null)
                {
                    ids = MicroBlogDataProvider.Instance().GetThreadIDsOfScreenFavorite(screenID, serialNumber,
                        MicroBlogConfiguration.Instance().PrimaryMaxRecords,
                        threadsPerPage * cacheablePageCount, 1);
                    CacheRepository.Add(key, ids, CachingExpirationTypes.Short);
                }
                tids = ids.GetPagingIDs(threadsPerPage, pageIndex);
            }
            else
            {
                ids = MicroBlogDataProvider.Instance().GetThreadIDsOfScreenFavorite(screenID, serialNumber,
                        MicroBlogConfiguration.Instance().PrimaryMaxRecords,
                        threadsPerPage, pageIndex);
                tids = ids.GetAll();
            }

            IList<MicroBlogThread> mthreads = PopulateThreadsFromIDs(tids, true);

            return new PagingDataSet<MicroBlogThread>(mthreads)
            {
                PageIndex = pageIndex,
                PageSize = threadsPerPage,
                TotalRecords = ids.TotalRecords
            };
        }

        #endregion


        #region 收藏微博

        /// <summary>
        /// Same paging scheme; its cached block is the one CreateFavorite and DeleteFavorite patch
        /// in place.
        /// </summary>
        public static PagingDataSet<MicroBlogThread> GetFavoriteThreads(int userID, int pageIndex)
        {
            int cacheablePageCount = MicroBlogConfiguration.Instance().CacheablePageCount;
            int threadsPerPage = MicroBlogConfiguration.Instance().ThreadsPerPage;

            List<int> tids = null;
            BlockPagingID ids = null;

            if (pageIndex <= cacheablePageCount)
            {
                string key = GetCacheKey_FavoriteMicroBlogs(userID);
                ids = CacheRepository.Get(key, true) as BlockPagingID;
                if (ids == null)
                {
                    ids = MicroBlogDataProvider.Instance().GetFavoriteThreadIDsOfUser(
                        userID,
                        Applications.GetApplication(
                            ApplicationIDs.Instance().MicroBlog()).AuditingStatusForPublicDisplay,
                        MicroBlogConfiguration.Instance().PrimaryMaxRecords,
                        threadsPerPage * cacheablePageCount, 1);
                    CacheRepository.Add(key, ids, CachingExpirationTypes.Short);
                }
                tids = ids.GetPagingIDs(threadsPerPage, pageIndex);
            }
            else
            {
                ids = MicroBlogDataProvider.Instance().GetFavoriteThreadIDsOfUser(
                    userID,
                    Applications.GetApplication(
                        ApplicationIDs.Instance().MicroBlog()).AuditingStatusForPublicDisplay,
                    MicroBlogConfiguration.Instance().PrimaryMaxRecords,
                    threadsPerPage, pageIndex);
                tids = ids.GetAll();
            }

            IList<MicroBlogThread> mthreads = PopulateThreadsFromIDs(tids, true);

            return new PagingDataSet<MicroBlogThread>(mthreads)
            {
                PageIndex = pageIndex,
                PageSize = threadsPerPage,
                TotalRecords = ids.TotalRecords
            };
        }

        /// <summary>
        /// Checks the user's full favorite list rather than the paged block, loading it on a miss;
        /// a null result from the provider counts as not favorited.
        /// </summary>
        public static bool IsFavorite(int userID, int threadID)
        {
            List<int> ids = CacheRepository.Get(
                GetCacheKey_AllFavoriteMicroBlogs(userID), false) as List<int>;
            if (ids == null)
            {
                ids = MicroBlogDataProvider.Instance().GetAllFavoriteThreadIDs(userID);
                CacheRepository.Add(GetCacheKey_AllFavoriteMicroBlogs(userID),
                    ids, CachingExpirationTypes.Short);
            }

            return ids == null ? false : ids.Contains(threadID);
        }
        #endregion

        #region 播放列表

        /// <summary>
        /// Matches by ThreadID against the all-items list, so a thread present under any item
        /// counts.
        /// </summary>
        public static bool IsInPalys(int screenID, int threadID)
        {
            string key = GetCacheKey_GetAllThreadIDsOfScreen(screenID);
            List<ScreenItem> ids = CacheRepository.Get(key, true) as List<ScreenItem>;
            if (ids == null)
            {
                ids = MicroBlogDataProvider.Instance().GetAllThreadIDsOfScreen(screenID);
                CacheRepository.Add(key,
                    ids, CachingExpirationTypes.Short);
            }

            return ids == null ? false : ids.Select(n => n.ThreadID).Contains(threadID);
        }
        /// <summary>
        /// Returns the cached list object itself. The playlist methods below wrap it in a new List
        /// before editing, so their removals change only their copy, not this entry.
        /// </summary>
        public static List<ScreenItem> GetAllThreadIDsOfScreen(int screenID)
        {
            string key = GetCacheKey_GetAllThreadIDsOfScreen(screenID);
            List<ScreenItem> ids = CacheRepository.Get(key, true) as List<ScreenItem>;
            if (ids == null)
            {
                ids = MicroBlogDataProvider.Instance().GetAllThreadIDsOfScreen(screenID);
                CacheRepository.Add(key,
                    ids, CachingExpirationTypes.Short);
            }

            return ids;
        }


        /// <summary>
        /// 根据聚合screenID和微博itemID获取播放缓存队列
        /// </summary>
        /// <param name="screenID">聚合screenID</param>
        /// <param name="itemID">微博itemID</param>
        /// <returns></returns>
        public static Dictionary<int, MicroBlogThread> GetScreenItems(int screenID, int itemID)
        {
            // Advances the screen's playback and returns at most one entry, mapping item id to
            // thread. If the played list has items, the call can answer from it without moving
            // anything: the item after itemID when itemID is in it and not last, the last played
            // item when itemID is absent and below that item's id, or, with no itemID, the last
            // played item as long as the queue is non-empty. Otherwise one item moves from the
            // queue into played, and the played list is trimmed to its last two items.
            string screenCacheKey = GetCacheKey_GetScreenPlays(screenID);
            List<ScreenItem> screenItems = CacheRepository.Get(screenCacheKey, true) as List<ScreenItem>;
            string playCacheKey = GetCacheKey_PlayedItems(screenID);
            List<ScreenItem> playedItems = CacheRepository.Get(playCacheKey, true) as List<ScreenItem>;
            Dictionary<int, MicroBlogThread> screenList = new Dictionary<int, MicroBlogThread>();
            int i, j;

            //播放列表已播放队列存在微博
            if (playedItems != null && playedItems.Count > 0)
            {
                if (itemID > 0)
                {
                    //当前播放器播放微博itemID存在于已播列表
                    if (playedItems.Select(n => n.ItemID).Contains(itemID))
                    {
                        // A hit that is not the last entry returns the next played item at once;
                        // neither cached list is rewritten.
                        i = playedItems.FindIndex(n => n.ItemID == itemID);
                        //取其下一条信息
                        if ((i + 1) < playedItems.Count)
                        {
                            screenList.Add(playedItems.ElementAt(i + 1).ItemID, GetThread(playedItems.ElementAt(i + 1).ThreadID, false));
                            return screenList;
                        }
                    }
                    else if (playedItems.Last().ItemID > itemID)
                    {
                        // itemID is absent from played and lower than the last played id, so that
                        // last item is returned instead of advancing.
                        screenList.Add(playedItems.Last().ItemID, GetThread(playedItems.Last().ThreadID, false));
                        return screenList;
                    }
                }
                else//查询参数为空
                {
                    // With no itemID and an empty or missing queue nothing is returned, even
                    // though played items exist.
                    if (screenItems == null || screenItems.Count <= 0)
                        return new Dictionary<int, MicroBlogThread>();

                    //取已播放列中最后一条数据
                    screenList.Add(playedItems.Last().ItemID, GetThread(playedItems.Last().ThreadID, false));
                    return screenList;
                }
            }
            else
            {
                // A missing or empty played list starts fresh, so the move below decides the
                // result.
                playedItems = new List<ScreenItem>();
            }

            //初始化播放列表
            if (screenItems == null)
                screenItems = new List<ScreenItem>(GetAllThreadIDsOfScreen(screenID));

            // Example: queue item ids [7, 8, 9, 10] and itemID 8 give i = 1, so played becomes
            // just [9] and the queue [10]. If itemID is first in the queue (i = 0) or absent (i =
            // -1), the head item moves instead and is appended to played.
            if (screenItems != null && screenItems.Count > 0)
            {
                i = screenItems.FindIndex(n => n.ItemID == itemID);
                j = screenItems.Count();

                if (i > 0 && j > i + 1)
                {
                    // GetRange replaces the played list with the single item after itemID; earlier
                    // played entries are discarded.
                    playedItems = screenItems.GetRange(i + 1, 1);
                    screenItems = screenItems.Skip(i + 2).ToList();
                }
                else
                {
                    var nextItem = screenItems.First();
                    playedItems.Add(nextItem);
                    screenItems.Remove(nextItem);
                }

                // The screen's view counter rises once per move, not once per call.
                CounterFactory.IncreaseCount<ScreenItemCounter>(IncreasableCountTypes.ViewCount, screenID);
            }

            if (screenItems == null)
                screenItems = new List<ScreenItem>();
            // The queue is stored even when nothing moved, so a missing entry becomes an empty
            // list.
            CacheRepository.AddOrReplace(screenCacheKey, screenItems, CachingExpirationTypes.Immediate);

            if (playedItems != null)
            {
                j = playedItems.Count();
                // Only the last two played items are kept; five entries become the final two after
                // RemoveRange(0, 3).
                if (j > 2)
                    playedItems.RemoveRange(0, j - 2);

                CacheRepository.AddOrReplace(playCacheKey, playedItems, CachingExpirationTypes.Immediate);
            }

            //剩余的播放列表记录条目大于0 并且播放列表中缓存中无播放器传过来的微博itemid 缓存不操作逻辑
            if ((screenItems != null && screenItems.Count > 0 && playedItems.Select(n => n.ItemID).Contains(itemID)) && playedItems.Last().ItemID != itemID)
            {
                // Reached only when the queue still has items and itemID is in played but is not
                // its last entry. Example: played [3], queue [4, 5], itemID 3: nothing is answered
                // early, item 4 moves to played giving [3, 4] and queue [5]; 3 is present and 4 is
                // last, so item 4 is returned. If the move empties the queue, or itemID is not in
                // played, the result is empty.
                screenList.Add(playedItems.Last().ItemID, GetThread(playedItems.Last().ThreadID, false));
                return screenList;
            }
            else
            {
                return new Dictionary<int, MicroBlogThread>();
            }
        }

        /// <summary>
        /// 获取播放列表正在播放的wbID
        /// </summary>
        /// <param name="screenID"></param>
        /// <param name="itemID"></param>
        /// <returns></returns>
        public static int GetPlayItem(int screenID, int itemID) 
        {
            // Returns the ItemID at the head of the queue, or 0 when it is empty. itemID matters
            // only when the queue is not cached: the queue is rebuilt from a copy of all items
            // and, if itemID is there and not last, the items before it are dropped so it becomes
            // the head. Example: items [5, 6, 7] with itemID 6 leave [6, 7] and return 6; itemID 7
            // leaves all three and returns 5.
            string screenCacheKey = GetCacheKey_GetScreenPlays(screenID);
            List<ScreenItem> screencacheList = CacheRepository.Get(screenCacheKey, true) as List<ScreenItem>;
            if (screencacheList == null)
            {
                screencacheList = new List<ScreenItem>(GetAllThreadIDsOfScreen(screenID));
                if (screencacheList != null)
                {
                    if (screencacheList.Select(n => n.ItemID).Contains(itemID))
                    {
                        // 去除已查询的记录
                        int index = screencacheList.FindIndex(n => n.ItemID == itemID);
                        if (index + 1 < screencacheList.Count)
                            screencacheList.RemoveRange(0, index);
                    }

                    CacheRepository.AddOrReplace(screenCacheKey, screencacheList, CachingExpirationTypes.Immediate);
                }
                else
                {
                    screencacheList = new List<ScreenItem>();
                    CacheRepository.AddOrReplace(screenCacheKey, screencacheList, CachingExpirationTypes.Immediate);
                }


            }

            return screencacheList != null && screencacheList.Count > 0 ? screencacheList.First().ItemID : 0;
        }
        
        /// <summary>
        /// Builds the queue from a copy of all items when it is not cached, storing it with
        /// NotSoShort expiry. A positive itemID found in the queue drops everything before it,
        /// making it the head; index 0 removes nothing. The result maps each remaining ItemID to
        /// its thread, skipping deleted or missing threads, and ToDictionary throws if two entries
        /// share an ItemID.
        /// </summary>
        public static Dictionary<int, MicroBlogThread> GetPlayList(int? itemID, int screenID)
        {
            string screenCacheKey = GetCacheKey_GetScreenPlays(screenID);
            List<ScreenItem> screencacheList = CacheRepository.Get(screenCacheKey, true) as List<ScreenItem>;
            if (screencacheList == null)
            {
                screencacheList = new List<ScreenItem>(GetAllThreadIDsOfScreen(screenID));
                CacheRepository.Add(screenCacheKey, screencacheList, CachingExpirationTypes.NotSoShort);
            }


            if (screencacheList != null && itemID.HasValue && itemID.Value > 0 && screencacheList.Select(n => n.ItemID).Contains(itemID.Value))
            {
                // 去除已查询的记录
                int index = screencacheList.FindIndex(n => n.ItemID == itemID.Value);
                if (screencacheList.Count > index)
                    screencacheList.RemoveRange(0, index);

                CacheRepository.AddOrReplace(screenCacheKey, screencacheList, CachingExpirationTypes.Immediate);
            }


            return screencacheList != null ? screencacheList.Where(n => GetThread(n.ThreadID, false) != null).ToDictionary(n => n.ItemID, n => GetThread(n.ThreadID, false)) : new Dictionary<int, MicroBlogThread>();
        }

        /// <summary>
        /// Counts the ids ahead of cthreadID in the newest-first list: the user's timeline block
        /// when userID is positive, otherwise the site-wide DateCreated list. Example: [50, 49, 48,
        /// 45] with cthreadID 48 gives 2. An id absent from the list, or a non-positive cthreadID,
        /// gives 0.
        /// </summary>
        public static int GetNewThreadCount(int? userID, int cthreadID)
        {
            int newThreadCount = 0;
            if (cthreadID > 0)
            {
                BlockPagingID mthreadIDs = userID.HasValue && userID.Value > 0
                    ? GetThreadIDsOfTimeLine(userID.Value, null, null, true)
                    : GetSortThreadIDs(MicroBlogThreadSortBy.DateCreated);
                if (mthreadIDs != null && mthreadIDs.GetAll().Contains(cthreadID))
                {
                    int index = mthreadIDs.GetAll().IndexOf(cthreadID);
                    newThreadCount = index > 0 ? index : 0;
                }
            }

            return newThreadCount;
        }

        /// <summary>
        /// Same lookup as GetNewThreadCount, but returns the threads for the ids ahead of
        /// cthreadID. Returns null, not an empty list, when cthreadID is not positive, the list is
        /// empty, or cthreadID is first or absent (IndexOf gives 0 or -1).
        /// </summary>
        public static IList<MicroBlogThread> GetNewThreads(int? userID, int cthreadID)
        {
            int newThreadCount = 0;
            IList<MicroBlogThread> mthreads = null;
            if (cthreadID > 0)
            {
                BlockPagingID mthreadIDs = userID.HasValue && userID.Value > 0
                    ? GetThreadIDsOfTimeLine(userID.Value, null, null, true)
                    : GetSortThreadIDs(MicroBlogThreadSortBy.DateCreated);
                if (mthreadIDs != null && mthreadIDs.Count > 0)
                {
                    newThreadCount = mthreadIDs.GetAll().IndexOf(cthreadID);
                    if (newThreadCount > 0)
                    {
                        List<int> tids = mthreadIDs.GetAll().Take(newThreadCount).ToList();
                        mthreads = PopulateThreadsFromIDs(tids, false);
                    }
                }
            }

            return mthreads;
        }

        /// <summary>
        /// Same key and loading as GetPagingThreadsSortBy, but returns the whole id block instead
        /// of one page.
        /// </summary>
        public static BlockPagingID GetSortThreadIDs(MicroBlogThreadSortBy sortBy)
        {
            string key = string.Format("MicroBlogThreadIDsSortBy::S-{0}", (int)sortBy);
            BlockPagingID ids = CacheRepository.Get(key, false) as BlockPagingID;
            if (ids == null)
            {
                ids = MicroBlogDataProvider.Instance().GetThreadIDsSortBy(
                    sortBy, null,
                    Applications.GetApplication(
                        ApplicationIDs.Instance().MicroBlog()).AuditingStatusForPublicDisplay,
                    MicroBlogConfiguration.Instance().SecondaryMaxRecords);
                CacheRepository.Add(key, ids, CachingExpirationTypes.Immediate);
            }

            return ids;
        }

        public static void CreateThreadReferUser(int userID, int threadID)
        {
            // Writes only to the provider; no cached list is patched, including the one
            // GetReferMeThreads reads.
            MicroBlogDataProvider.Instance().CreateThreadReferUser(userID, threadID);
        }

        /// <summary>
        /// Candidates are the users this user has favorited under MicroBlogUsers, kept when the
        /// keyword appears in the common name, nickname or user name; String.Contains is ordinal
        /// and case-sensitive. The user themself is appended after the filter, so they are in the
        /// result whatever the keyword.
        /// </summary>
        public static IList<UserIdentifier> GetMatchedReferUsers(int userID, string nameKeyword)
        {
            // 从收藏中查询
            IList<UserIdentifier> referUsers = PopulateUserIdentifierFromIDs(
                FavoriteManager.Instance(FavoriteItemKeys.Instance().MicroBlogUsers()).GetFavoritesOfUser(userID));

            referUsers = referUsers.Where(
                n => n.CommonName.Contains(nameKeyword)
                || n.NickName.Contains(nameKeyword)
                || n.UserName.Contains(nameKeyword)).ToList();

            UserIdentifier cuser = Users.GetUserIdentifier(userID);
            if (cuser != null)
                referUsers.Add(cuser);

            return referUsers;
        }

        public static void DeleteUser(int userID)
        {
            // Provider only; no cache entry is changed here.
            MicroBlogDataProvider.Instance().DeleteUser(userID);
        }

        /// <summary>
        /// The list holds the thread ids the user forwarded, and CreateThread appends to it when
        /// cached. It is read with isRealTime false and loaded from the provider on a miss.
        /// </summary>
        public static bool IsForwarded(int userID, int threadID)
        {
            List<int> screenIDs = CacheRepository.Get(
                GetCacheKey_ForwardMicroBlogs(userID), false) as List<int>;
            if (screenIDs == null)
            {
                screenIDs = MicroBlogDataProvider.Instance().GetAllForwardThreadIDs(userID);
                CacheRepository.Add(GetCacheKey_ForwardMicroBlogs(userID),
                    screenIDs, CachingExpirationTypes.Short);
            }

            return screenIDs.Contains(threadID) ? true : false;
        }

        #endregion


        #region Private

        /// <summary>
        /// Keeps the order of threadIDs and drops ids that GetThread maps to null, so a page can
        /// hold fewer threads than its size while TotalRecords still counts the dropped ids.
        /// </summary>
        private static IList<MicroBlogThread> PopulateThreadsFromIDs(
            List<int> threadIDs, bool isRealTime)
        {
            IList<MicroBlogThread> mthreads = new List<MicroBlogThread>();
            MicroBlogThread mthread;
            foreach (int threadID in threadIDs)
            {
                mthread = GetThread(threadID, isRealTime);
                if (mthread != null)
                    mthreads.Add(mthread);
            }
            return mthreads;
        }

        /// <summary>
        /// Each favorite's ItemID is looked up as a user id; favorites whose user cannot be found
        /// are skipped.
        /// </summary>
        private static IList<UserIdentifier> PopulateUserIdentifierFromIDs(
            IList<Favorite> favorites)
        {
            IList<UserIdentifier> userIdentifiers = new List<UserIdentifier>();
            UserIdentifier user;
            foreach (Favorite favorite in favorites)
            {
                user = Users.GetUserIdentifier(favorite.ItemID);
                if (user != null)
                {
                    userIdentifiers.Add(user);
                }
            }
            return userIdentifiers;
        }

        /// <summary>
        /// Example: owner 12 with no type gives "MyMicroBlogThreads:O-12:T-"; a type whose int
        /// value is 2 gives "MyMicroBlogThreads:O-12:T-2". GetThreads appends ":Public" to this key
        /// for its filtered list.
        /// </summary>
        private static string GetCacheKey_MyThreadIDs(
            int? ownerUserID, MicroBlogTypes? type)
        {
            return string.Format("MyMicroBlogThreads:O-{0}:T-{1}",
                ownerUserID.ToString(),
                type.HasValue ? ((int)type.Value).ToString() : string.Empty);
        }

        /// <summary>
        /// Empty strings take the place of a null type and category, so owner 12 with neither gives
        /// "MyMicroBlogTimeLine:O-12:T-:C-", the key CreateThread patches.
        /// </summary>
        internal static string GetCacheKey_ThreadIDsOfTimeLine(
            int? ownerUserID, MicroBlogTypes? type, int? categoryID)
        {
            return string.Format("MyMicroBlogTimeLine:O-{0}:T-{1}:C-{2}",
                ownerUserID.ToString(),
                type.HasValue ? ((int)type.Value).ToString() : string.Empty,
                categoryID.HasValue ? categoryID.Value.ToString() : string.Empty);
        }

        private static string GetCacheKey_SingleMicroBlogCommentsOfThread(int threadID)
        {
            return "MicroBlogCommentsOfThread:" + threadID.ToString();
        }

        internal static string GetCacheKey_SingleMicroBlogThread(int threadID)
        {
            return "MicroBlogThread:" + threadID.ToString();
        }

        //获取微博子评论的单个实体
        private static string GetCacheKey_SingleMicroBlogComment(int commentID)
        {
            return "MicroBlogCommentThread:" + commentID.ToString();
        }

        private static string GetCacheKey_ForwardMicroBlogs(int userID)
        {
            return "ForwardMicroBlogThreads:U-" + userID.ToString();
        }

        private static string GetCacheKey_AllFavoriteMicroBlogs(int userID)
        {
            return "AllFavoriteMicroBlogs:U-" + userID.ToString();
        }

        private static string GetCacheKey_FavoriteMicroBlogs(int userID)
        {
            return "FavoriteMicroBlogs:U-" + userID.ToString();
        }

        //聚合微博页cachekey
        private static string GetCacheKey_GetThreadsOfScreenFavorite(int screenID, int serialNumber)
        {
            // One key per screen and serialNumber; screen 3 with serial 1 gives
            // "ThreadsOfScreenFavorite:S:3-SE:1".
            return string.Format("ThreadsOfScreenFavorite:S:{0}-SE:{1}", screenID.ToString(), serialNumber.ToString());
        }

        private static string GetCacheKey_GetThreadsOfScreen(int screenID)
        {
            return string.Format("MicroBlogsOfScreen:S:{0}", screenID.ToString());
        }

        private static string GetCacheKey_GetAllThreadIDsOfScreen(int screenID)
        {
            return string.Format("GetAllThreadIDsOfScreen:S:{0}", screenID.ToString());
        }

        private static string GetCacheKey_GetScreenPlays(int screenID)
        {
            // The remaining-play queue, read and rewritten by GetScreenItems, GetPlayItem,
            // GetPlayList and the create, insert and delete methods above; most of those writes
            // use Immediate expiry.
            return string.Format("ScreenPlayLists:S:{0}", screenID);
        }

        //获取已播放播放队列缓存cachekey
        //播放队列为了缓存当前播放器正在播放的数据，实现其上一条、下一条播放功能
        private static string GetCacheKey_PlayedItems(int screenID)
        {
            return string.Format("ScreenPlayedItems:S:{0}", screenID);
        }

        #endregion


        #region Statistics

        /// <summary>
        /// Cache-aside with Short expiry, read with isRealTime false; a miss loads all counts from
        /// the provider in one call.
        /// </summary>
        public static Dictionary<MicroBlogManageableCounts, int> GetManageableCounts()
        {
            string key = "MicroBlogManageableCounts";
            Dictionary<MicroBlogManageableCounts, int> stats =
                CacheRepository.Get(key, false) as Dictionary<MicroBlogManageableCounts, int>;
            if (stats == null)
            {
                stats = MicroBlogDataProvider.Instance().GetManageableCounts();
                CacheRepository.Add(key, stats, CachingExpirationTypes.Short);
            }
            return stats;
        }
        #endregion
        #endregion
    }
}

/*
 * Static facade over follow records. Each write goes to MicroBlogDataProvider first, then patches
 * the cached copies in CacheRepository rather than dropping them. Each read tries the cache and
 * falls back to the provider, adding what it loads. Four cached shapes per user are kept in step:
 * the single follow by ID, a dictionary from followed item ID to follow ID, paged follow-ID blocks
 * keyed by user and category, and the user's full simple-follow list. The create, delete and
 * regroup paths read the cache in real-time mode before editing lists in place and storing them
 * back. Create and delete end with UpdateFollowStatistics, which adjusts the cached follow count
 * and, for a new follow, seeds the follower's timeline.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DalroNia.Caching;
using DalroNia.Common;

namespace DalroNia.MicroBlog
{
    public static class MicroBlogFollows
    {
        #region Define Method

        /// <summary>
        /// The provider call is expected to fill in FollowID. If it stays 0 or below, nothing is
        /// cached and no statistics change.
        /// </summary>
        public static void CreateFollow(MicroBlogFollow follow)
        {
            MicroBlogDataProvider.Instance().CreateFollow(follow);

            if (follow.FollowID > 0)
            {
                #region Cache

                // Caches the new follow under its own key, so GetFollow finds it without a
                // provider call.
                CacheRepository.AddOrReplace(GetCacheKey_MicroBlogFollow(follow.FollowID), follow, CachingExpirationTypes.UntilChanged);

                string cacheKey;

                #region CacheKey_ItemIDsWithIdentityOfUserID

                cacheKey = GetCacheKey_ItemIDsWithIdentityOfUserID(follow.UserID);
                // Only a dictionary already in cache is updated; if none is cached,
                // GetItemIDsWithIdentityOfUserID builds one on the next read. The indexer
                // overwrites an existing entry, so following item 42 again with follow 900 maps 42
                // to 900.
                Dictionary<int, int> dic = CacheRepository.Get(cacheKey, true) as Dictionary<int, int>;//在事务中提交数据的时候使用RealTime查询
                if (dic != null)
                {
                    dic[follow.ItemID] = follow.FollowID;
                    CacheRepository.AddOrReplace(cacheKey, dic, CachingExpirationTypes.Short);
                }

                #endregion

                #region CacheKey_FollowWithFirstPage

                // The key with a null category is the user's unfiltered list, and the new ID goes
                // to its front. Category-filtered pages are not changed here.
                cacheKey = GetCacheKey_MicroBlogFollows(follow.UserID, null);
                BlockPagingID blockPagingIDs = CacheRepository.Get(cacheKey, true) as BlockPagingID;
                if (blockPagingIDs != null)
                {
                    blockPagingIDs.InsertIntoFirst(follow.FollowID);
                    CacheRepository.AddOrReplace(cacheKey, blockPagingIDs, CachingExpirationTypes.Short);
                }

                cacheKey = GetCacheKey_AllSimpleFollows(follow.UserID);
                // The simple list is not patched. It is reloaded whole from the provider, and only
                // when a list is already cached.
                if (CacheRepository.Get(cacheKey, true) is List<MicroBlogSimpleFollow>)
                    CacheRepository.AddOrReplace(cacheKey, MicroBlogDataProvider.Instance().GetSimpleFollows(follow.UserID, true), CachingExpirationTypes.UntilChanged);

                #endregion

                #endregion

                UpdateFollowStatistics(follow.UserID, follow.ItemID, FollowStatistics.Increase, 30);
            }
        }

        public static void DeleteFollow(int followID)
        {
            // Reads from the provider, not the cache. An unknown ID makes the whole method do
            // nothing.
            MicroBlogFollow follow = MicroBlogDataProvider.Instance().GetFollow(followID);

            if (follow != null)
            {
                MicroBlogDataProvider.Instance().DeleteFollow(followID);

                // Marks the loaded copy as deleted. GetFollow treats any follow with this flag as
                // missing.
                follow.IsDeletedInDataBase = true;

                #region Cache

                CacheRepository.MarkDeletion(GetCacheKey_MicroBlogFollow(followID), followID, CachingExpirationTypes.UntilChanged);

                string cacheKey;

                #region CacheKey_ItemIDsWithIdentityOfUserID

                cacheKey = GetCacheKey_ItemIDsWithIdentityOfUserID(follow.UserID);
                Dictionary<int, int> dic = CacheRepository.Get(cacheKey, true) as Dictionary<int, int>;//在事务中提交数据的时候使用RealTime查询
                if (dic != null)
                {
                    // The dictionary is stored back only when the item was present, so deleting an
                    // untracked item leaves that entry alone.
                    if (dic.Keys.Contains(follow.ItemID))
                    {
                        dic.Remove(follow.ItemID);
                        CacheRepository.AddOrReplace(cacheKey, dic, CachingExpirationTypes.Short);
                    }
                }

                // Unlike CreateFollow, this patches the simple list in place by removing every
                // entry with this follow ID. The paged ID blocks are not changed here.
                cacheKey = GetCacheKey_AllSimpleFollows(follow.UserID);
                List<MicroBlogSimpleFollow> cachedSimpleFollows = CacheRepository.Get(cacheKey, true) as List<MicroBlogSimpleFollow>;
                if (cachedSimpleFollows != null)
                {
                    cachedSimpleFollows.RemoveAll(n => n.FollowID == followID);
                    CacheRepository.AddOrReplace(cacheKey, cachedSimpleFollows, CachingExpirationTypes.UntilChanged);
                }

                #endregion

                #endregion

                // Statistics change only after a follow was found and deleted.
                UpdateFollowStatistics(follow.UserID, follow.ItemID, FollowStatistics.Reduction, 30);
            }
        }

        /// <summary>
        /// Compares the follow's current category IDs with newC as strings. together holds IDs
        /// found in both, notOld the added ones and notNew the removed ones. For example, old {1,2}
        /// and new {2,3} give together {2}, notOld {3} and notNew {1}. Cached pages are then moved
        /// to match, with category -1 holding follows that have no group.
        /// </summary>
        public static void UpdateFollowToGroup(int followID,List<int> newC)
        {
            var oldC = MultiUserCategoryManager.Instance(MultiUserCategoryItemKeys.Instance().MicroBlogFollow()).GetUserCategoriesOfItem(followID, true);
            // A null newC is treated as an empty list, meaning every old group is removed.
            if(newC==null)
                newC=new List<int>();
            var newCStr = newC.Select(n => n.ToString()).ToList();
            var oldCStr = oldC.Select(n => n.CategoryID.ToString()).ToList();
            var together = newCStr.Select(n => n.ToString()).Intersect(oldCStr).ToList();
            var notOld=newCStr.Except(together).ToList();
            var notNew = oldCStr.Except(together).ToList();

            // If the follow is missing or deleted, the computed differences are discarded and no
            // cache entry changes.
            var follow = GetFollow(followID, true);

            if (follow != null)
            {
                #region 处理
                if (notNew.Count>0)
                {
                    var keyItems = new KeyValuePair<string, List<string>>("U", new List<string> { follow.UserID.ToString() });
                    var oldCs = follow.Categories.Select(n => n.CategoryID.ToString()).ToList();
                    oldCs.Add("-1");
                    var keyCategory = new KeyValuePair<string, List<string>>("C", notNew);//这样查询能找到所有与这个帖子有相同关键字的分页缓存，还要进行排序
                    var cacheKeys = CacheKeyGenerator.Generate("MicroBlogFollows", keyItems, keyCategory);
                    // Each generated key is checked. Only pages actually in cache are edited,
                    // re-sorted and stored back.
                    foreach (var cacheKey in cacheKeys)
                    {
                        var page = CacheRepository.Get(cacheKey, true) as BlockPagingID;//在事务中提交数据的时候使用RealTime查询
                        if (page != null)
                        {
                            page.Remove(follow.FollowID);
                            page.Sort(true);
                            CacheRepository.AddOrReplace(cacheKey, page, CachingExpirationTypes.Short);
                        }
                    }

                    //没有新增的分组时，加入other组对应的分页缓存，并更新simple里面的分组
                    if(notOld.Count<=0)
                    {
                        // Runs when groups were removed and none were added, which leaves the
                        // follow in no group, so it joins the -1 page. A follow that loses one
                        // group while gaining another skips this step.
                        var page = CacheRepository.Get(GetCacheKey_MicroBlogFollows(follow.UserID, -1), true) as BlockPagingID;//在事务中提交数据的时候使用RealTime查询
                        if (page != null)
                        {
                            page.Add(follow.FollowID);
                            page.Sort(true);
                            CacheRepository.AddOrReplace(GetCacheKey_MicroBlogFollows(follow.UserID, -1), page, CachingExpirationTypes.Short);
                        }


                        List<MicroBlogSimpleFollow> simpleFollows = CacheRepository.Get(GetCacheKey_AllSimpleFollows(follow.UserID), true) as List<MicroBlogSimpleFollow>;
                        if (simpleFollows != null) { 
                            if (simpleFollows.Count(n => n.FollowID == followID) > 0)
                            {
                                MicroBlogSimpleFollow simpleFollow = simpleFollows.Find(n => n.FollowID == followID);
                                // Keeps IDs still in newC and any ID of zero or below, dropping
                                // the removed positive groups.
                                simpleFollow.CategoryIDs.RemoveAll(n => n > 0 && !newC.Contains(n));
                                CacheRepository.AddOrReplace(GetCacheKey_AllSimpleFollows(follow.UserID), simpleFollows, CachingExpirationTypes.Short);
                            }
                        }
                    }

                }

                // For added groups, the follow ID goes to the front of each matching cached page,
                // and the page is then re-sorted.
                if (notOld.Count>0)
                {
                    var keyItems = new KeyValuePair<string, List<string>>("U", new List<string> { follow.UserID.ToString() });
                    var oldCs = follow.Categories.Select(n => n.CategoryID.ToString()).ToList();
                    var keyCategory = new KeyValuePair<string, List<string>>("C", notOld);
                    var cacheKeys = CacheKeyGenerator.Generate("MicroBlogFollows", keyItems, keyCategory);
                    foreach (var cacheKey in cacheKeys)
                    {
                        var page = CacheRepository.Get(cacheKey, true) as BlockPagingID;//在事务中提交数据的时候使用RealTime查询
                        if (page != null)
                        {
                            page.InsertIntoFirst(follow.FollowID);
                            page.Sort(true);
                            CacheRepository.AddOrReplace(cacheKey, page, CachingExpirationTypes.Short);
                        }
                    }

                    //原来没有分组时，从other组对应的分页缓存中移除
                    if (notNew.Count <= 0)
                    {
                        // Runs when no group was removed, which covers a follow that had no group
                        // and now leaves the -1 page.
                        var page = CacheRepository.Get(GetCacheKey_MicroBlogFollows(follow.UserID, -1), true) as BlockPagingID;//在事务中提交数据的时候使用RealTime查询
                        if (page != null)
                        {
                            page.Remove(follow.FollowID);
                            page.Sort(true);
                            CacheRepository.AddOrReplace(GetCacheKey_MicroBlogFollows(follow.UserID, -1), page, CachingExpirationTypes.Short);
                        }
                    }

                    List<MicroBlogSimpleFollow> simpleFollows = CacheRepository.Get(GetCacheKey_AllSimpleFollows(follow.UserID), true) as List<MicroBlogSimpleFollow>;
                    if (simpleFollows != null)
                    {
                        if (simpleFollows.Count(n => n.FollowID == followID) > 0)
                        {
                            MicroBlogSimpleFollow simpleFollow = simpleFollows.Find(n => n.FollowID == followID);
                            // Every positive category ID is replaced by the full newC list, while
                            // IDs of zero or below stay.
                            simpleFollow.CategoryIDs.RemoveAll(n => n > 0);
                            simpleFollow.CategoryIDs.AddRange(newC);
                            CacheRepository.AddOrReplace(GetCacheKey_AllSimpleFollows(follow.UserID), simpleFollows, CachingExpirationTypes.Short);
                        }
                    }
                }
                #endregion
            }

        }

        /// <summary>
        /// Persists the count change, then patches the cached user data and timeline belonging to
        /// userID. followUserID is only used to fetch the followed user's timeline.
        /// </summary>
        public static void UpdateFollowStatistics(int userID, int followUserID, FollowStatistics statistics, int timeScopes)
        {
            MicroBlogDataProvider.Instance().UpdateFollowStatistics(userID, followUserID, statistics, 30);

            #region 及时更新UserData

            string userDataCacheKey = MicroBlogUserDatas.GetCacheKey_MicroBlogUserData(userID);
            // This cache read is not real-time, unlike the patch reads elsewhere in this class.
            // Only a cached entry is changed.
            MicroBlogUserData userData = CacheRepository.Get(userDataCacheKey, false) as MicroBlogUserData;
            if (userData != null)
            {
                // The decrement is skipped at zero, so FollowCount does not go below 0 here; a
                // Reduction at 0 leaves 0.
                if (statistics == FollowStatistics.Increase)
                    userData.FollowCount += 1;
                else if (statistics == FollowStatistics.Reduction && userData.FollowCount > 0)
                    userData.FollowCount -= 1;
                CacheRepository.AddOrReplace(userDataCacheKey, userData, CachingExpirationTypes.Normal);
            }

            #endregion

            #region 及时更新TimeLine

            // Only a new follow touches the timeline. Unfollowing leaves already merged thread IDs
            // in place.
            if (statistics == FollowStatistics.Increase)
            {
                #region 保证时间线的完整性

                BlockPagingID blockPagingIDsOfNew = MicroBlogThreads.GetThreadIDsOfTimeLine(followUserID, null, null, false);

                string timeLineKey = MicroBlogThreads.GetCacheKey_ThreadIDsOfTimeLine(userID, null, null);
                BlockPagingID blockPagingIDsOfOld = CacheRepository.Get(timeLineKey, true) as BlockPagingID;//在事务中新增Follow的行为通过RealTime进行查询
                if (blockPagingIDsOfOld != null)
                {
                    // Inserts the followed user's top 7 thread IDs at the front of the list from
                    // GetAll, editing the cached block in place before storing it back.
                    blockPagingIDsOfOld.GetAll().InsertRange(0, blockPagingIDsOfNew.GetTopIDs(7));//保证时间线新人的数据能显示最新的7条，可以自定义 
                    CacheRepository.AddOrReplace(timeLineKey, blockPagingIDsOfOld, CachingExpirationTypes.Short);
                }

                #endregion
            }

            #endregion
        }

        #endregion

        #region Define Query

        /// <summary>
        /// On a cache miss, loads from the provider and passes the result to Add whether or not it
        /// is null. isRealTime affects only the cache read.
        /// </summary>
        public static MicroBlogFollow GetFollow(int followID, bool isRealTime)
        {
            string cacheKey = GetCacheKey_MicroBlogFollow(followID);

            MicroBlogFollow follow = CacheRepository.Get(cacheKey, isRealTime) as MicroBlogFollow;
            if (follow == null)
            {
                follow = MicroBlogDataProvider.Instance().GetFollow(followID);

                CacheRepository.Add(cacheKey, follow, CachingExpirationTypes.UntilChanged);
            }

            // A follow flagged IsDeletedInDataBase is reported as missing even while it stays in
            // cache.
            if (follow == null || follow.IsDeletedInDataBase)
                return null;

            return follow;
        }

        /// <summary>
        /// Maps user and item to a follow ID through the cached dictionary, then loads that follow
        /// with a real-time read. Returns null when the user does not follow the item.
        /// </summary>
        public static MicroBlogFollow GetFollow(int userID, int itemID)
        {
            MicroBlogFollow follow = null;

            Dictionary<int, int> dic = GetItemIDsWithIdentityOfUserID(userID);
            if (dic != null && dic.ContainsKey(itemID))
                follow = MicroBlogFollows.GetFollow(dic[itemID], true);

            return follow;
        }

        public static PagingDataSet<MicroBlogFollow> GetFollows(int userID, int? categoryID, bool isRealTime, int pageIndex)
        {
            // Pages up to CacheablePageCount come from one cached block of pageSize *
            // CacheablePageCount IDs. Later pages are read from the provider one page at a time
            // and never cached. For example, 20 per page and 5 cacheable pages give one block of
            // 100 IDs for pages 1 to 5, while page 6 asks the provider for 20 IDs at index 6.
            int cachePageIndexMax = MicroBlogConfiguration.Instance().CacheablePageCount;
            int pageSize = MicroBlogConfiguration.Instance().ThreadsPerPage;

            List<int> followIDs = null;//当前需要获取的数据
            BlockPagingID blockPagingIDs = null;//当前需要的分块数据

            if (pageIndex <= cachePageIndexMax)
            {
                string cacheKey = GetCacheKey_MicroBlogFollows(userID, categoryID);
                blockPagingIDs = CacheRepository.Get(cacheKey, isRealTime) as BlockPagingID;
                if (blockPagingIDs == null)
                {
                    //每次加载N页(每一段的长度必须有页大小的整数倍来保证)
                    blockPagingIDs = MicroBlogDataProvider.Instance().GetFollowUserIDs(userID, categoryID, MicroBlogConfiguration.Instance().PrimaryMaxRecords, pageSize * cachePageIndexMax, 1);

                    CacheRepository.Add(cacheKey, blockPagingIDs, CachingExpirationTypes.Short);
                }
                followIDs = blockPagingIDs.GetPagingIDs(pageSize, pageIndex);//如果缓存未查询到数据，那么进行从数据库中查询
            }
            else
            {
                //每次加载N页
                blockPagingIDs = MicroBlogDataProvider.Instance().GetFollowUserIDs(userID, categoryID, MicroBlogConfiguration.Instance().PrimaryMaxRecords, pageSize, pageIndex);
                followIDs = blockPagingIDs.GetAll();
            }


            IList<MicroBlogFollow> follows = PopulateFollowsFromIDs(followIDs, true);

            // TotalRecords comes from the block, not from the number of follows returned. The
            // returned count can be smaller when some IDs no longer load.
            PagingDataSet<MicroBlogFollow> pagingDataSetOfFollow = new PagingDataSet<MicroBlogFollow>(follows) { PageIndex = pageIndex, PageSize = pageSize, TotalRecords = blockPagingIDs.TotalRecords };

            return pagingDataSetOfFollow;
        }

        /// <summary>
        /// Uses the same two-tier paging as GetFollows, keyed only by the followed item and with no
        /// category filter. No other method in this class writes the followers key.
        /// </summary>
        public static PagingDataSet<MicroBlogFollow> GetFollowers(int itemID, bool isRealTime, int pageIndex)
        {
            int cachePageIndexMax = MicroBlogConfiguration.Instance().CacheablePageCount;
            int pageSize = MicroBlogConfiguration.Instance().ThreadsPerPage;

            List<int> followIDs = null;//当前需要获取的数据
            BlockPagingID blockPagingIDs = null;//当前需要的分块数据

            if (pageIndex <= cachePageIndexMax)
            {
                string cacheKey = GetCacheKey_MicroBlogFollowers(itemID);
                blockPagingIDs = CacheRepository.Get(cacheKey, isRealTime) as BlockPagingID;
                if (blockPagingIDs == null)
                {
                    //每次加载N页(每一段的长度必须有页大小的整数倍来保证)
                    blockPagingIDs = MicroBlogDataProvider.Instance().GetFollowerIDs(itemID, MicroBlogConfiguration.Instance().PrimaryMaxRecords, pageSize * cachePageIndexMax, 1);

                    CacheRepository.Add(cacheKey, blockPagingIDs, CachingExpirationTypes.Short);
                }
                followIDs = blockPagingIDs.GetPagingIDs(pageSize, pageIndex);//如果缓存未查询到数据，那么进行从数据
            }
            else
            {
                //每次加载N页
                blockPagingIDs = MicroBlogDataProvider.Instance().GetFollowerIDs(itemID, MicroBlogConfiguration.Instance().PrimaryMaxRecords, pageSize, pageIndex);
                followIDs = blockPagingIDs.GetAll();
            }

            IList<MicroBlogFollow> follows = PopulateFollowsFromIDs(followIDs, true);

            PagingDataSet<MicroBlogFollow> pagingDataSetOfFollow = new PagingDataSet<MicroBlogFollow>(follows) { PageIndex = pageIndex, PageSize = pageSize, TotalRecords = blockPagingIDs.TotalRecords };

            return pagingDataSetOfFollow;
        }

        /// <summary>
        /// True exactly when the user's item-to-follow dictionary has the item as a key.
        /// </summary>
        public static bool IsFollow(int userID, int itemID)
        {
            Dictionary<int, int> dic = GetItemIDsWithIdentityOfUserID(userID);
            return dic.ContainsKey(itemID);
        }

        #endregion

        #region Internal Method

        /// <summary>
        /// Always reads the cache in real-time mode. A miss loads the user's full item-to-follow
        /// map from the provider and caches it short-term.
        /// </summary>
        private static Dictionary<int, int> GetItemIDsWithIdentityOfUserID(int userID)
        {
            string cacheKey = GetCacheKey_ItemIDsWithIdentityOfUserID(userID);
            Dictionary<int, int> dic = CacheRepository.Get(cacheKey, true) as Dictionary<int, int>;
            if (dic == null)
            {
                dic = MicroBlogDataProvider.Instance().GetItemIDsWithIdentityOfUserID(userID);

                CacheRepository.Add(cacheKey, dic, CachingExpirationTypes.Short);
            }
            return dic;
        }

        /// <summary>
        /// Loads a follow for every ID in the map without real-time reads. IDs that fail to load
        /// are dropped.
        /// </summary>
        public static IList<MicroBlogFollow> GetAllFollows(int userID)
        {
            var dic = GetItemIDsWithIdentityOfUserID(userID);

            return PopulateFollowsFromIDs(dic.Values.ToList(), false);
        }

        /// <summary>
        /// The cache holds the user's full list. A positive categoryID returns a filtered copy;
        /// null, zero or a negative value returns the whole list.
        /// </summary>
        public static List<MicroBlogSimpleFollow> GetAllSimpleFollows(int userID, int? categoryID, bool isRealTime)
        {
            string cacheKey = GetCacheKey_AllSimpleFollows(userID);

            List<MicroBlogSimpleFollow> simpleFollows = CacheRepository.Get(cacheKey, isRealTime) as List<MicroBlogSimpleFollow>;
            if (simpleFollows == null)
            {
                simpleFollows = MicroBlogDataProvider.Instance().GetSimpleFollows(userID, isRealTime);

                CacheRepository.Add(cacheKey, simpleFollows, CachingExpirationTypes.UntilChanged);
            }

            if (categoryID.HasValue && categoryID.Value > 0)
                return simpleFollows.Where(n => n.CategoryIDs.Contains(categoryID.Value)).ToList();

            return simpleFollows;
        }

        /// <summary>
        /// Keeps the order of followIDs and skips IDs whose follow is missing or marked deleted.
        /// </summary>
        private static IList<MicroBlogFollow> PopulateFollowsFromIDs(List<int> followIDs, bool isRealTime)
        {
            IList<MicroBlogFollow> follows = new List<MicroBlogFollow>();
            foreach (int followID in followIDs)
            {
                MicroBlogFollow follow = GetFollow(followID, isRealTime);
                if (follow != null) follows.Add(follow);
            }
            return follows;
        }

        #endregion

        #region CacheKey

        #region CacheKey_MicroBlogFollow

        private static string GetCacheKey_MicroBlogFollow(int followID)
        {
            return string.Format("MicroBlogFollow:F:{0}", followID.ToString());
        }

        #endregion

        #region CacheKey_MicroBlogFollows

        private static string GetCacheKey_MicroBlogFollows(int userID, int? categoryID)
        {
            // A null categoryID formats C as an empty string, which is the unfiltered key
            // CreateFollow patches. A categoryID of -1 is the no-group page.
            return CacheKeyGenerator.Generate("MicroBlogFollows", new Dictionary<string, string> { { "U", userID.ToString() }, { "C", categoryID.ToString() } });
        }

        #endregion

        #region CacheKey_MicroBlogFollowers

        private static string GetCacheKey_MicroBlogFollowers(int itemID)
        {
            return string.Format("MicroBlogFollowers:I:{0}", itemID.ToString());
        }

        #endregion

        #region CacheKey_ItemIDsWithIdentityOfUserID

        private static string GetCacheKey_ItemIDsWithIdentityOfUserID(int userID)
        {
            return "MicroBlog_ItemIDsWithIdentityOfUserID:" + userID.ToString();
        }

        #endregion

        #region CacheKey_AllSimpleFollows

        private static string GetCacheKey_AllSimpleFollows(int userID)
        {
            return "MicroBlog_llSimpleFollows:" + userID.ToString();
        }

        #endregion

        #endregion
    }
}

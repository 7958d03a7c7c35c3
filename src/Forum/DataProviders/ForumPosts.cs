/*
 * Handles forum posts: create, update, delete and batch audit changes go through
 * ForumDataProvider, raise ForumEvents around the database write, and then patch the shared
 * CacheRepository entries so readers see the change without a reload. Most list reads follow one
 * pattern: an ID list comes from a cache key or, on a miss, from the provider, and each ID becomes
 * a post through GetPost, which caches single posts too. Pages up to CacheablePageCount are sliced
 * from one cached block, and later pages go straight to the provider. Writers and readers must
 * build keys with the same private helpers at the end, or the entries will not match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DalroNia.Club;
using DalroNia.Common;
using DalroNia.Caching;
using DalroNia.Utils;
using DalroNia.Application;
using DalroNia.Configuration;

namespace DalroNia.Forum
{
	/// <summary>
	/// 贴子业务逻辑类
	/// </summary>
	[Serializable]
	public class ForumPosts : PRIBENIXEntity
	{
        #region CUD
        /// <summary>
        /// 创建贴子
        /// </summary>
		public static ForumPost CreatePost(ForumPost post)
		{
            // Stays null when the post is held for auditing, so no point event fires for it at the
            // end.
            UserPointDirection? userPointDirection = null;

            //检测是否需要审核         
            if (Auditings.NeedAuditing(post.UserID, AuditingItemKeys.Instance().ForumPost(), AuditingStrictDegrees.NearStrict))
            {
                // A post that needs auditing under NearStrict is saved hidden and earns no points.
                // Otherwise it is saved as Normal and later raises a point increase.
                post.AuditingStatus = AuditingStatuses.DenyDisplay_NeedAuditing;
            }
            else 
            {
                post.AuditingStatus = AuditingStatuses.Normal;
                userPointDirection = UserPointDirection.Increase;
            }

            //是否追踪IP
            if (SiteSettingsManager.GetSiteSettings().EnableTrackPostsByIP)
                post.UserHostAddress = WebUtils.IPAddress;

            // Both events run before the database write with ObjectState.New, so they see the post
            // before it has an ID.
            ForumEvents.PreBeforeForumPostChange(post, ObjectState.New);
            ForumEvents.BeforeForumPostChange(post, ObjectState.New);

            //先添加
            ForumPost resultPost = ForumDataProvider.Instance().CreateUpdatePost(post, DataProviderAction.Create);
            //再修改(关联后处理)
            if (resultPost.PostID > 0)
			{
                // All the work in this block needs a positive PostID from the create. With zero or
                // less, the second write, the caches and the events are skipped, and the result is
                // still returned.
                ForumDataProvider.Instance().CreateUpdatePost(resultPost, DataProviderAction.Update);

                //处理待保存的附件
                IList<Attachment> attachments = ForumAttachmentManager.Instance().GetTemporaryAttachmentsOfUser(resultPost.UserID);
                // Only the first of the author's temporary attachments supplies
                // AttachmentFilename. It is set on the returned object after both writes.
                if (attachments != null && attachments.Count > 0)
                    resultPost.AttachmentFilename = attachments.First().FileName;

                //设置cache
                CacheRepository.Add(GetCacheKey_ForumSinglePost(resultPost.PostID), resultPost, CachingExpirationTypes.UntilDataBaseNodification);

                //更新“我的帖子”缓存
                string cacheKeyOfMyPosts = GetCacheKey_MyPosts(resultPost.UserID, null);
                // The author's list is patched only when it is already cached; on a miss,
                // GetMyPosts loads it later. Only the key with a null area is touched.
                BlockPagingID postIDs = CacheRepository.Get(cacheKeyOfMyPosts, true) as BlockPagingID;
                if (postIDs != null)
                {
                    // New post IDs go to the front of the cached block, so page 1 of the author's
                    // list shows the new post first.
                    postIDs.InsertIntoFirst(resultPost.PostID);
                    CacheRepository.AddOrReplace(cacheKeyOfMyPosts, postIDs, CachingExpirationTypes.UntilObjectUpdate);
                }

                //更新当前贴子所在主题下的贴子缓存
                var cacheKeyParams = new KeyValuePair<string, List<string>>("T", new List<string> { resultPost.ThreadID.ToString() });
                // The empty string matches a null replyUserID, because a null int? turns into an
                // empty string in GetCacheKey_PostIDsOfThread. The second value covers the list of
                // this author's replies.
                var cacheKeyReplies = new KeyValuePair<string, List<string>>("R", new List<string> { string.Empty, post.UserID.ToString() });
                var cacheKeyParams3 = new KeyValuePair<string, List<string>>("isD", new List<string> { true.ToString(), false.ToString() });
                // Generate turns the value lists for T, R and isD into the list of keys looped
                // over below. Only keys that already hold a block are changed.
                List<string> cacheKeyOfPosts = CacheKeyGenerator.Generate("ForumPostsOfThread", cacheKeyParams, cacheKeyReplies, cacheKeyParams3);

                foreach (string cacheKey in cacheKeyOfPosts)
                {
                    postIDs = CacheRepository.Get(cacheKey, true) as BlockPagingID;
                    if (postIDs != null)
                    {
                        // Descending lists, for the whole thread or for this author, get the new
                        // ID at the front. Every other generated key gets it at the end, which
                        // keeps ascending order.
                        if (cacheKey == GetCacheKey_PostIDsOfThread(resultPost.ThreadID, null, true) || cacheKey == GetCacheKey_PostIDsOfThread(resultPost.ThreadID, post.UserID, true))
                            postIDs.InsertIntoFirst(resultPost.PostID);
                        else
                            postIDs.Add(resultPost.PostID);
                        // The patched block is stored again under the same key.
                        CacheRepository.AddOrReplace(cacheKey, postIDs, CachingExpirationTypes.UntilObjectUpdate);
                    }
                }

                //更新“当前贴子所在主题下的回复用户集合”缓存
                string cacheKeyOfUserIDs;
                // Posts with a user ID of zero or less are not added to the reply-user list.
                if (resultPost.UserID > 0)
                {
                    //1、回复者
                    cacheKeyOfUserIDs = GetCacheKey_ReplyUserIDsOfThreadID(resultPost.ThreadID);
                    // The list is changed only when it is cached; no store call follows the Add.
                    IList<int> userIDs = CacheRepository.Get(cacheKeyOfUserIDs, true) as IList<int>;
                    if (userIDs != null)
                    {
                        userIDs.Add(resultPost.UserID);
                    }
                }

				// Fires only after the caches are patched, and it receives the result post.
				ForumEvents.AfterForumPostChange(resultPost, ObjectState.New);

                // The point increase is raised only for posts saved as Normal. It receives the
                // input post, not resultPost.
                if (userPointDirection != null) 
                    ForumEvents.AfterPointChangeOfForumPost(post, ObjectState.New, (UserPointDirection)userPointDirection);
			}

            // The caller must check PostID to tell whether the create went through.
            return resultPost;
		}

        /// <summary>
        /// 修改贴子
        /// </summary>
		public static void UpdatePost(ForumPost post)
		{
            //审核状态
            if (Auditings.NeedAuditing(post.UserID, AuditingItemKeys.Instance().ForumPost(), AuditingStrictDegrees.AlwaysStrict))
                post.AuditingStatus = AuditingStatuses.DisplayInTimeLine;

            // Under AlwaysStrict auditing the status is first changed to DisplayInTimeLine.
            // Otherwise the incoming status is kept for the write and the events.
            ForumEvents.PreBeforeForumPostChange(post, ObjectState.Modified);
            ForumEvents.BeforeForumPostChange(post, ObjectState.Modified);

            // The resets below come after this write, so they change only the object that is later
            // put in the cache.
            ForumDataProvider.Instance().CreateUpdatePost(post, DataProviderAction.Update);

            //处理解析内容
            post.HasTradeAttachment = true;
            // The parsed bodies are cleared and HasParsedNoTradeBody is set to false on the cached
            // entity. HasTradeAttachment is set to true whatever the attachments are.
            post.ZeroParsedBody = String.Empty;
            post.FullParsedBody = String.Empty;
            post.HasParsedNoTradeBody = false;

            // Unlike in CreatePost, the file name comes from attachments already linked to this
            // post ID.
            IList<Attachment> attachments = ForumAttachmentManager.Instance().GetAttachmentsByAssociateID(post.PostID, true);
            if(attachments != null && attachments.Count > 0)
                post.AttachmentFilename = attachments.First().FileName;

            // Replaces the single-post entry, so the next GetPost returns this edited object.
            CacheRepository.AddOrReplace(GetCacheKey_ForumSinglePost(post.PostID), post, CachingExpirationTypes.UntilDataBaseNodification);

			ForumEvents.AfterForumPostChange(post, ObjectState.Modified);
		}

        /// <summary>
        /// 删除贴子
        /// </summary>
		public static void DeletePost(int postID)
		{
            // A real-time read. A post already marked deleted in the cache comes back as null.
            ForumPost post = GetPost(postID, true);

            // The attachments are removed before the delete events fire and before the post row is
            // deleted.
            ForumAttachmentManager.Instance().DeleteAttachmentsByAssociateID(post.PostID);
			
            ForumEvents.PreBeforeForumPostChange(post, ObjectState.Deleted);
            ForumEvents.BeforeForumPostChange(post, ObjectState.Deleted);

			ForumDataProvider.Instance().DeletePost(postID);
            
            ForumEvents.AfterForumPostChange(post, ObjectState.Deleted);

            // Points are taken back only when the status was Normal or DisplayInTimeLine. Posts
            // still waiting for auditing lose nothing.
            if (post.AuditingStatus == AuditingStatuses.Normal || post.AuditingStatus == AuditingStatuses.DisplayInTimeLine)
                ForumEvents.AfterPointChangeOfForumPost(post, ObjectState.Deleted, UserPointDirection.Deduction);

            //更新“回复用户集合”缓存
            if (post.UserID > 0)
            {
                //缓存键
                string cacheKeyOfUserIDs = GetCacheKey_ReplyUserIDsOfThreadID(post.ThreadID);
                // The author's ID is removed only when the reply-user list is cached.
                IList<int> userIDs = CacheRepository.Get(cacheKeyOfUserIDs, true) as IList<int>;
                if (userIDs != null)
                {
                    userIDs.Remove(post.UserID);
                }
            }

            // The entry stays in the cache, flagged as deleted, and GetPost returns null for it
            // from then on.
            post.IsDeletedInDataBase = true;
            CacheRepository.MarkDeletion(GetCacheKey_ForumSinglePost(post.PostID), post, CachingExpirationTypes.UntilDataBaseNodification);
        }

        /// 批量更改贴子的审核状态
        public static void UpdatePostsAuditingStatus(List<int> postIDs, AuditingStatuses auditingStatus)
        {
            // These are reused by both loops below.
            int postID;
            ForumPost post;
            UserPointDirection? userPointDirection;

            //每个批量操作前先获取原始贴子，然后根据状态决定是否修改积分
            foreach (int id in postIDs)
            {
                postID = id;
                // The old post is read before the batch write, so the point direction compares the
                // old status with the new one.
                post = ForumPosts.GetPost(postID, true);
                if (post != null)
                {
                    // A null result means this status change moves no points. When it does, the
                    // event is raised with ObjectState.New in either direction.
                    userPointDirection = Auditings.ResolvePointChangeStatus(post.AuditingStatus, auditingStatus);
                    if (userPointDirection != null)
                        ForumEvents.AfterPointChangeOfForumPost(post, ObjectState.New, (UserPointDirection)userPointDirection);
                }
            }

            //批量更新审核状态
            ForumDataProvider dataProvider = ForumDataProvider.Instance();
            // One provider call updates every ID, after all the point events have fired.
            dataProvider.UpdatePostsAuditingStatus(postIDs, auditingStatus);

            //修改缓存
            foreach (int id in postIDs)
            {
                postID = id;
                // The post is read again and its status is overwritten on that object, so the
                // cache matches the database without a reload. Missing posts are skipped.
                post = GetPost(postID, true);
                if (post != null)
                {
                    post.AuditingStatus = auditingStatus;
                    CacheRepository.AddOrReplace(GetCacheKey_ForumSinglePost(post.PostID), post, CachingExpirationTypes.UntilDataBaseNodification);
                }
            }

        }

        #endregion

        /// <summary>
        /// 获取跟定PostID的贴子
        /// </summary>
        public static ForumPost GetPost(int postID, bool isRealTime)
        {
            // A cache miss, or a stale entry when isRealTime asks for one, falls through to the
            // provider.
            string cacheKey = GetCacheKey_ForumSinglePost(postID);
            //缓存处理
            ForumPost post = CacheRepository.Get(cacheKey, isRealTime) as ForumPost;
			if (post == null)
			{
                post = ForumDataProvider.Instance().GetPost(postID);
				// The provider result is cached even when it is null.
				CacheRepository.Add(cacheKey, post, CachingExpirationTypes.UntilDataBaseNodification);
			}

            // Returns null for a missing post and for an entry that DeletePost marked as deleted.
            return post == null? null : post.IsDeletedInDataBase ? null : post;
        }

        /// <summary>
        /// 获取用户自己的贴子
        /// </summary>
        public static PagingDataSet<ForumPost> GetMyPosts(int ownerUserID, int? presentAreaID, int pageIndex)
        {
            // For example, with 20 posts per page and 5 cacheable pages, pages 1 to 5 come from
            // one cached block of 100 IDs, and page 6 is read alone with a page size of 20.
            int postPerPage = ForumConfiguration.Instance().PostsPerPage;
            int pageCount = ForumConfiguration.Instance().CacheablePageCount;

            List<int> postIDs;
            BlockPagingID cachedBlockPostIDs = null;
            //页码小于等于设置可缓存页数
            if (pageIndex <= pageCount)
            {
                string myPosts_cacheKey = GetCacheKey_MyPosts(ownerUserID, presentAreaID);
                cachedBlockPostIDs = CacheRepository.Get(myPosts_cacheKey, true) as BlockPagingID;
                if (cachedBlockPostIDs == null)
                {
                    // Loads the first postPerPage * pageCount IDs as a single page 1, which forms
                    // the cacheable block.
                    cachedBlockPostIDs = ForumDataProvider.Instance().GetUserPostIDs(ownerUserID, false, presentAreaID, null, true
                            , ForumConfiguration.Instance().PrimaryMaxRecords, postPerPage * pageCount, 1);
                    CacheRepository.Add(myPosts_cacheKey, cachedBlockPostIDs, CachingExpirationTypes.UntilObjectUpdate);
                }
                // Takes the IDs of the requested page out of the cached block.
                postIDs = cachedBlockPostIDs.GetPagingIDs(postPerPage, pageIndex);
            }
            else 
            {
                cachedBlockPostIDs = ForumDataProvider.Instance().GetUserPostIDs(ownerUserID, false, presentAreaID, null, true
                            , ForumConfiguration.Instance().PrimaryMaxRecords, postPerPage, pageIndex);
                // Pages past the cacheable range are fetched without caching. The block then holds
                // just that page.
                postIDs = cachedBlockPostIDs.GetAll();
            }
            IList<ForumPost> forumPosts = PopulateForumPostsFromIDs(postIDs, true);

            // TotalRecords comes from the block, so the pager counts every post, not only the ones
            // loaded.
            return new PagingDataSet<ForumPost>(forumPosts) { PageIndex = pageIndex, PageSize = postPerPage, TotalRecords = cachedBlockPostIDs.TotalRecords };
        }

        /// <summary>
        /// 获取用户好友的贴子
        /// </summary>
        public static PagingDataSet<ForumPost> GetMyFriendPosts(int ownerUserID, int? presentAreaID, int pageIndex)
        {
            int postPerPage = ForumConfiguration.Instance().PostsPerPage;
            int pageCount = ForumConfiguration.Instance().CacheablePageCount;

            List<int> postIDs;
            BlockPagingID cachedBlockPostIDs = null;
            //页码小于等于设置可缓存页数
            if (pageIndex <= pageCount)
            {
                // This key is written inline, not by a helper. CreatePost does not patch it, so
                // new posts show up only once the entry is reloaded.
                string myPosts_cacheKey = string.Format("FriendForumPosts::U:{0}-P{1}", ownerUserID.ToString(), presentAreaID.ToString());
                // Unlike GetMyPosts, the list is read without real-time checking.
                cachedBlockPostIDs = CacheRepository.Get(myPosts_cacheKey, false) as BlockPagingID;
                if (cachedBlockPostIDs == null)
                {
                    // Friend posts are limited to the auditing statuses the site shows to the
                    // public.
                    cachedBlockPostIDs = ForumDataProvider.Instance().GetUserPostIDs(ownerUserID, true, presentAreaID, SiteSettingsManager.GetSiteSettings().AuditingStatusesForPublicDisplay, false
                            , ForumConfiguration.Instance().PrimaryMaxRecords, postPerPage * pageCount, 1);
                    CacheRepository.Add(myPosts_cacheKey, cachedBlockPostIDs, CachingExpirationTypes.UntilObjectUpdate);
                }
                postIDs = cachedBlockPostIDs.GetPagingIDs(postPerPage, pageIndex);
            }
            else
            {
                cachedBlockPostIDs = ForumDataProvider.Instance().GetUserPostIDs(ownerUserID, true, presentAreaID, SiteSettingsManager.GetSiteSettings().AuditingStatusesForPublicDisplay, false
                            , ForumConfiguration.Instance().PrimaryMaxRecords, postPerPage, pageIndex);
                postIDs = cachedBlockPostIDs.GetAll();
            }
            IList<ForumPost> forumPosts = PopulateForumPostsFromIDs(postIDs, false);

            return new PagingDataSet<ForumPost>(forumPosts) { PageIndex = pageIndex, PageSize = postPerPage, TotalRecords = cachedBlockPostIDs.TotalRecords };
        }


        /// <summary>
        /// 获取用于管理的贴子
        /// </summary>
        public static PagingDataSet<ForumPost> GetPostsForManage(string bodyKeyword, int? groupID, int? userID, IList<int> sectionIDs, AuditingStatusesForDisplay? auditingStatusesForDisplay
            , int pageSize, int pageIndex)
        {
            // Nothing is cached here. The provider gets the caller's page size and page index
            // directly.
            BlockPagingID cachedBlockPostIDs = ForumDataProvider.Instance().GetPostIDsForManage(bodyKeyword, groupID, null, userID, sectionIDs, auditingStatusesForDisplay
                , ForumConfiguration.Instance().PrimaryMaxRecords, pageSize, pageIndex);

            // Each post is still read through GetPost, so deleted or missing IDs are dropped from
            // the page.
            IList<ForumPost> forumPosts = PopulateForumPostsFromIDs(cachedBlockPostIDs.GetAll(), true);
            return new PagingDataSet<ForumPost>(forumPosts) { PageIndex = pageIndex, PageSize = pageSize, TotalRecords = cachedBlockPostIDs.TotalRecords };
        }

        /// <summary>
        /// 获取跟定主题下的贴子
        /// </summary>
        /// <param name="replyUserID">不为null时表示获取用户回复的贴子，否则获取整个主题下的贴子</param>
        /// <param name="isDesc">是否倒叙排列</param>
        public static PagingDataSet<ForumPost> GetPostsOfThread(int threadID, int? replyUserID, bool isDesc, int pageIndex, bool entityIsRealTime)
        {
            int postPerPage = ForumConfiguration.Instance().PostsPerPage;
            int pageCount = ForumConfiguration.Instance().CacheablePageCount;

            List<int> postIDs;
            BlockPagingID cachedBlockPostIDs = null;
            //页码小于等于设置可缓存页数
            if (pageIndex <= pageCount)
            {
                // This is the key set that CreatePost patches for new replies.
                string postIDsOfThread_cacheKey = GetCacheKey_PostIDsOfThread(threadID, replyUserID, isDesc);
                cachedBlockPostIDs = CacheRepository.Get(postIDsOfThread_cacheKey, true) as BlockPagingID;
                if (cachedBlockPostIDs == null)
                {
                    // On a miss, the whole cacheable range is loaded as page 1.
                    cachedBlockPostIDs = ForumDataProvider.Instance().GetPostIDsOfThread(threadID, replyUserID, isDesc, ForumConfiguration.Instance().PrimaryMaxRecords
                        , postPerPage * pageCount, 1);
                    CacheRepository.Add(postIDsOfThread_cacheKey, cachedBlockPostIDs, CachingExpirationTypes.UntilObjectUpdate);
                }
                postIDs = cachedBlockPostIDs.GetPagingIDs(postPerPage, pageIndex);
            }
            else 
            {
                cachedBlockPostIDs = ForumDataProvider.Instance().GetPostIDsOfThread(threadID, replyUserID, isDesc, ForumConfiguration.Instance().PrimaryMaxRecords
                    , postPerPage, pageIndex);
                postIDs = cachedBlockPostIDs.GetAll();
            }
            IList<ForumPost> forumPosts = PopulateForumPostsFromIDs(postIDs, entityIsRealTime);

            return new PagingDataSet<ForumPost>(forumPosts) { PageIndex = pageIndex, PageSize = postPerPage, TotalRecords = cachedBlockPostIDs.TotalRecords };
        }


        /// <summary>
        /// Returns the page of an ascending whole-thread list that holds postID. For example, at
        /// index 45 with 20 per page, 45 / 20 + 1 gives page 3. Index 0, or an ID that is not
        /// found, gives page 1.
        /// </summary>
        public static int GetPostsOfThreadPageIndex(int threadID, int postID)
        {
            int pageNum = 1;
            int index = 0;
            int postPerPage = ForumConfiguration.Instance().PostsPerPage;
            int pageCount = ForumConfiguration.Instance().CacheablePageCount;

            List<int> postIDs;
            BlockPagingID cachedBlockPostIDs = null;

            // This is the same key as GetPostsOfThread(threadID, null, false), so both share one
            // cached block.
            string postIDsOfThread_cacheKey = GetCacheKey_PostIDsOfThread(threadID, null, false);
            cachedBlockPostIDs = CacheRepository.Get(postIDsOfThread_cacheKey, true) as BlockPagingID;
            if (cachedBlockPostIDs == null)
            {
                cachedBlockPostIDs = ForumDataProvider.Instance().GetPostIDsOfThread(threadID, null, false, ForumConfiguration.Instance().PrimaryMaxRecords
                    , postPerPage * pageCount, 1);
                CacheRepository.Add(postIDsOfThread_cacheKey, cachedBlockPostIDs, CachingExpirationTypes.UntilObjectUpdate);
            }

            postIDs = cachedBlockPostIDs.GetAll();
            // Only IDs inside the loaded block can be found. Posts beyond it leave pageNum at 1.
            if (postIDs != null && postIDs.Contains(postID))
            {
                index = postIDs.IndexOf(postID);
                if (index > 0)
                {
                    pageNum = index / postPerPage + 1;
                }

            }

            return pageNum;
        }


        /// <summary>
        /// 判断用户是否回复过主题
        /// </summary>
        public static bool IsReplyer(int threadID, int userID)
        {
            // A user ID of zero or less never counts as a replier, and no lookup is made.
            if (userID <= 0)
                return false;

            string cacheKeyOfUserIDs = GetCacheKey_ReplyUserIDsOfThreadID(threadID);
            IList<int> userIDs = CacheRepository.Get(cacheKeyOfUserIDs, true) as IList<int>;
            if (userIDs == null)
            {
                // On a miss, the full reply-user list is loaded and cached. CreatePost and
                // DeletePost then keep it up to date.
                userIDs = ForumDataProvider.Instance().GetReplyUserIDsOfThread(threadID);
                CacheRepository.Add(cacheKeyOfUserIDs, userIDs, CachingExpirationTypes.UntilDataBaseNodification);
            }
            return userIDs.Contains(userID);
        }

        #region 公用方法

        /// <summary>
        /// Parsed bodies exist only in the cache. A miss returns null and there is no provider
        /// fallback.
        /// </summary>
        internal static string GetZeroParsedBody(int postID, bool isRealTime)
        {
            string cacheKey = GetCacheKey_ZeroParsedBody(postID);
            return CacheRepository.Get(cacheKey, isRealTime) as string;
        }
        internal static void SetZeroParsedBody(int postID, string body)
        {
            string cacheKey = GetCacheKey_ZeroParsedBody(postID);
            // Stored with RelativelyStable expiration, separately from the post entity.
            CacheRepository.AddOrReplace(cacheKey, body, CachingExpirationTypes.RelativelyStable);
        }

        internal static string GetFullParsedBody(int postID, bool isRealTime)
        {
            string cacheKey = GetCacheKey_FullParsedBody(postID);
            return CacheRepository.Get(cacheKey, isRealTime) as string;
        }
        internal static void SetFullParsedBody(int postID, string body)
        {
            string cacheKey = GetCacheKey_FullParsedBody(postID);
            CacheRepository.AddOrReplace(cacheKey, body, CachingExpirationTypes.RelativelyStable);
        }

        /// <summary>
        /// 获取跟定小组下的最新贴子
        /// </summary>
        public static PagingDataSet<ForumPost> GetPostsOfGroup(int groupID, int pageIndex, bool isRealTime)
        {
            int postPerPage = ForumConfiguration.Instance().PostsPerPage;
            int pageCount = ForumConfiguration.Instance().CacheablePageCount;

            List<int> postIDs;
            BlockPagingID cachedBlockPostIDs = null;
            //页码小于等于设置可缓存页数
            if (pageIndex <= pageCount)
            {
                string postIDsOfGroup_cacheKey = GetCacheKey_PostIDsOfGroup(groupID);
                // Unlike the thread list, this list read respects the caller's isRealTime flag.
                cachedBlockPostIDs = CacheRepository.Get(postIDsOfGroup_cacheKey, isRealTime) as BlockPagingID;
                if (cachedBlockPostIDs == null)
                {
                    cachedBlockPostIDs = ForumDataProvider.Instance().GetPostIDsOfGroup(groupID, ForumConfiguration.Instance().PrimaryMaxRecords
                        , postPerPage * pageCount, 1);
                    CacheRepository.Add(postIDsOfGroup_cacheKey, cachedBlockPostIDs, CachingExpirationTypes.UntilObjectUpdate);
                }
                postIDs = cachedBlockPostIDs.GetPagingIDs(postPerPage, pageIndex);
            }
            else
            {
                cachedBlockPostIDs = ForumDataProvider.Instance().GetPostIDsOfGroup(groupID, ForumConfiguration.Instance().PrimaryMaxRecords
                    , postPerPage, pageIndex);
                postIDs = cachedBlockPostIDs.GetAll();
            }
            // The posts are always read in real time, whatever isRealTime was.
            IList<ForumPost> forumPosts = PopulateForumPostsFromIDs(postIDs, true);

            return new PagingDataSet<ForumPost>(forumPosts) { PageIndex = pageIndex, PageSize = postPerPage, TotalRecords = cachedBlockPostIDs.TotalRecords };
        }

        #endregion

        #region Helper functions

        /// <summary>
        /// IDs whose post is missing or marked deleted are skipped, so a page can hold fewer than
        /// PostsPerPage items.
        /// </summary>
        private static IList<ForumPost> PopulateForumPostsFromIDs(List<int> postIDs, bool isRealTime)
        {
            IList<ForumPost> forumPosts = new List<ForumPost>();

            ForumPost post;
            foreach (int postID in postIDs)
            {
                post = GetPost(postID, isRealTime);
                if(post != null) forumPosts.Add(post);
            }

            return forumPosts;
        }

		#endregion

        #region Cache机制

        private static string GetCacheKey_ZeroParsedBody(int postID)
        {
            return "ZeroParsedBody:T:" + postID;
        }

        private static string GetCacheKey_FullParsedBody(int postID)
        {
            return "FullParsedBody:T:" + postID;
        }

        private static string GetCacheKey_PostIDsOfGroup(int groupID)
        {
            return string.Concat("ForumPostsOfGroup:T:", groupID);
        }
        /// <summary>
        /// Internal, so other forum classes can reach the same single-post entry.
        /// </summary>
        internal static string GetCacheKey_ForumSinglePost(int postID)
        {
            return "ForumPost::PostID:" + postID;
        }

        /// <summary>
        /// A null replyUserID gives an empty R value. This is the same form CreatePost uses when it
        /// matches the generated keys.
        /// </summary>
        private static string GetCacheKey_PostIDsOfThread(int threadID, int? replyUserID, bool isDesc)
        {
            return CacheKeyGenerator.Generate("ForumPostsOfThread", new Dictionary<string, string>
            {
                { "T", threadID.ToString() },
                { "R", replyUserID.ToString() },
                { "isD", isDesc.ToString() }
            });
        }

        private static string GetCacheKey_MyPosts(int ownerUserID, int? presentAreaID)
        {
            // For example, user 7 with a null area gives "MyForumPosts::U:7-P", which is the only
            // variant CreatePost patches.
            return string.Format("MyForumPosts::U:{0}-P{1}", ownerUserID.ToString(), presentAreaID.ToString());
        }

        private static string GetCacheKey_ReplyUserIDsOfThreadID(int threadID)
        {
            // A single key per thread, shared by IsReplyer, CreatePost and DeletePost.
            return string.Format("ReplyUserIDsOfThreadID::T-{0}", threadID);
        }

        #endregion

    }
}

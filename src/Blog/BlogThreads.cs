/*
 * Static business logic for blog posts. It creates, updates and deletes posts along with their
 * tags and change events, and it reads posts one at a time, per user or site-wide with paging.
 * Listing methods first fetch a block of post IDs from BlogDataProvider, capped by a configured
 * maximum record count. They then load each post by ID through GetThread and wrap the result with
 * the page size, page index and total count. Rating stores the rating and then raises the
 * application-wide rating event for the blog application.
 */
using System;
using System.Collections.Generic;
using DalroNia.Application;
using DalroNia.Common;

namespace DalroNia.Blog
{
    /// <summary>
    /// 博客日志的业务逻辑
    /// </summary>
    public static class BlogThreads
    {
        #region Create/Update/Delete

        /// <summary>
        /// 创建日志并设置其标签
        /// </summary>
        public static BlogThread CreateThread(BlogThread thread, List<UserTag> tags)
        {
            // Fills defaults before saving: an unset (zero) auditing status becomes Success, and
            // an unset post date becomes the current local time.
            if (thread.AuditingStatus == 0)
                thread.AuditingStatus = AuditingStatuses.Success;
            if (thread.PostDate == DateTime.MinValue)
                thread.PostDate = DateTime.Now;
            // The provider returns the stored thread. Tags and the create event only follow when
            // it has a positive ID, so an insert that yields no ID raises no event.
            thread = BlogDataProvider.Instance().CreateUpdateThread(thread, DataProviderAction.Create);
            if (thread.ThreadID > 0)
            {
                UpdateTags(thread, tags);
                BlogEvents.AfterBlogThreadChange(thread, ObjectState.Create);
            }
            return thread;
        }

        /// <summary>
        /// 更新日志、用户类别及标签
        /// </summary>
        public static void UpdateThread(BlogThread thread, int userCategoryID, List<UserTag> tags)
        {
            // The category is set on the thread before saving. The save, retag and update event
            // then run in that order with no check on the result.
            thread.UserCategoryID = userCategoryID;
            BlogDataProvider.Instance().CreateUpdateThread(thread, DataProviderAction.Update);
            UpdateTags(thread, tags);
            BlogEvents.AfterBlogThreadChange(thread, ObjectState.Update);
        }

        /// <summary>
        /// Collects the IDs of the given tags and hands them to the tag manager as the post's tag
        /// list. A null list is treated as empty.
        /// </summary>
        private static void UpdateTags(BlogThread thread, List<UserTag> tags)
        {
            List<int> tagIDs = new List<int>();
            if (tags != null)
            {
                foreach (UserTag tag in tags)
                {
                    // Tags without a positive ID are skipped here rather than created.
                    if (tag.TagID > 0)
                        tagIDs.Add(tag.TagID);
                }
            }
            BlogThreadTagManager.Instance().UpdateUserTagsOfItem(thread.ThreadID, tagIDs);
            // After the tag links change, the thread object no longer holds the tag list it had
            // before.
            thread.Tags = null;
        }

        /// <summary>
        /// 删除日志
        /// </summary>
        public static void DeleteThread(int threadID)
        {
            // Loads the post first, so a missing or non-positive ID returns quietly and the delete
            // event receives the full post.
            BlogThread thread = GetThread(threadID, null, true);
            if (thread == null)
                return;
            BlogDataProvider.Instance().DeleteThread(threadID);
            BlogEvents.AfterBlogThreadChange(thread, ObjectState.Delete);
        }

        /// <summary>
        /// 删除用户的全部博客内容
        /// </summary>
        public static void DeleteUser(int userID)
        {
            // Uses the same provider call as reassignment, passing an empty reassign user name.
            BlogDataProvider.Instance().DeleteUserAndReassignContent(userID, string.Empty);
        }

        /// <summary>
        /// 删除用户并把其博客内容转给 reassignUserName
        /// </summary>
        public static void DeleteUserAndReassignContent(int userID, string reassignUserName)
        {
            BlogDataProvider.Instance().DeleteUserAndReassignContent(userID, reassignUserName);
        }

        #endregion

        #region Get

        /// <summary>
        /// 获取日志；privacyStatus 不为空（且不是 All）时只返回该隐私状态的日志
        /// </summary>
        public static BlogThread GetThread(int threadID, PrivacyStatuses? privacyStatus, bool readFromWriteDB)
        {
            // A non-positive ID returns null without a provider call.
            if (threadID <= 0)
                return null;
            BlogThread thread = BlogDataProvider.Instance().GetBlogThread(threadID);
            // A null or All privacy status skips the check. Any other value makes a post with a
            // different status come back as null, just like a missing post.
            if (thread != null && privacyStatus != null && privacyStatus != PrivacyStatuses.All && thread.PrivacyStatus != privacyStatus)
                return null;
            return thread;
        }

        /// <summary>
        /// 日志作者查看自己的日志（全部隐私状态）
        /// </summary>
        public static PagingDataSet<BlogThread> GetMyThreads(int ownerUserID, string tagName, int? userCategoryID, int pageIndex)
        {
            // The null privacy filter returns the owner's posts of every privacy status, requested
            // with readFromWriteDB set to true.
            return GetThreads(ownerUserID, tagName, userCategoryID, null, true, pageIndex);
        }

        /// <summary>
        /// 用户公开的日志
        /// </summary>
        public static PagingDataSet<BlogThread> GetThreads(int ownerUserID, string tagName, int? userCategoryID, int pageIndex)
        {
            return GetThreads(ownerUserID, tagName, userCategoryID, PrivacyStatusesForDisplay.Public, false, pageIndex);
        }

        private static PagingDataSet<BlogThread> GetThreads(int ownerUserID, string tagName, int? userCategoryID, PrivacyStatusesForDisplay? privacyStatus, bool readFromWriteDB, int pageIndex)
        {
            BlogSectionConfiguration config = BlogSectionConfiguration.Instance();
            // Asks the provider for one block of IDs for this owner, tag and category, capped at
            // PrimaryMaxRecords and sized by ThreadsPerPage for this page. Every ID in the block
            // is then loaded, and the block's TotalRecords is used for pagers.
            BlockPagingID ids = BlogDataProvider.Instance().GetBlogThreadIDs(ownerUserID, tagName, userCategoryID, privacyStatus, null, readFromWriteDB, config.PrimaryMaxRecords, config.ThreadsPerPage, pageIndex);
            PagingDataSet<BlogThread> result = new PagingDataSet<BlogThread>(GetThreads(ids.GetAll()));
            result.PageSize = config.ThreadsPerPage;
            result.PageIndex = pageIndex;
            result.TotalRecords = ids.TotalRecords;
            return result;
        }

        /// <summary>
        /// 按排序方式取站点类别中前 topNumber 篇公开日志
        /// </summary>
        public static IList<BlogThread> GetTopThreadsSortBy(BlogThreadSortBy sortBy, int? siteCategoryID, int topNumber)
        {
            // Requests topNumber public IDs in sortBy order with no tag or auditing filter, then
            // loads the top topNumber of them.
            BlockPagingID ids = BlogDataProvider.Instance().GetBlogThreadIDsSortBy(siteCategoryID, null, sortBy, topNumber, PrivacyStatusesForDisplay.Public, null);
            return GetThreads(ids.GetTopIDs(topNumber));
        }

        /// <summary>
        /// 按排序方式分页获取站点类别中的公开日志
        /// </summary>
        public static PagingDataSet<BlogThread> GetPagingThreadsSortBy(BlogThreadSortBy sortBy, int? siteCategoryID, int pageSize, int pageIndex)
        {
            // Fetches up to PrimaryMaxRecords sorted public IDs in one call, and ToPagingDataSet
            // slices the requested page out of them.
            BlockPagingID ids = BlogDataProvider.Instance().GetBlogThreadIDsSortBy(siteCategoryID, null, sortBy, BlogSectionConfiguration.Instance().PrimaryMaxRecords, PrivacyStatusesForDisplay.Public, null);
            return ToPagingDataSet(ids, pageSize, pageIndex);
        }

        /// <summary>
        /// 分页获取站点标签下的公开日志
        /// </summary>
        public static PagingDataSet<BlogThread> GetPagingThreadsInSiteTag(string tagName, int pageSize, int pageIndex)
        {
            // Passes the tag name instead of a category and sorts by PostTime, which shares its
            // value with StickyAndMostRecent.
            BlockPagingID ids = BlogDataProvider.Instance().GetBlogThreadIDsSortBy(null, tagName, BlogThreadSortBy.PostTime, BlogSectionConfiguration.Instance().PrimaryMaxRecords, PrivacyStatusesForDisplay.Public, null);
            return ToPagingDataSet(ids, pageSize, pageIndex);
        }

        /// <summary>
        /// 按查询条件获取站点的公开日志（不分页时取前 PageSize 篇）
        /// </summary>
        public static PagingDataSet<BlogThread> GetBlogThreads(BlogThreadQuery query)
        {
            // Without paging, only PageSize IDs are fetched and page 1 is used whatever PageIndex
            // says. For example, PageSize 10 returns the first ten public posts.
            int maxRecords = query.EnablePaging ? BlogSectionConfiguration.Instance().PrimaryMaxRecords : query.PageSize;
            BlockPagingID ids = BlogDataProvider.Instance().GetBlogThreadIDsSortBy(null, null, query.SortBy, maxRecords, PrivacyStatusesForDisplay.Public, query.AuditingStatusForDisplay);
            return ToPagingDataSet(ids, query.PageSize, query.EnablePaging ? query.PageIndex : 1);
        }

        /// <summary>
        /// Takes one page of IDs out of the block, loads those posts, and records the page size,
        /// the page index and the block's total count.
        /// </summary>
        private static PagingDataSet<BlogThread> ToPagingDataSet(BlockPagingID ids, int pageSize, int pageIndex)
        {
            PagingDataSet<BlogThread> result = new PagingDataSet<BlogThread>(GetThreads(ids.GetPagingIDs(pageSize, pageIndex)));
            result.PageSize = pageSize;
            result.PageIndex = pageIndex;
            result.TotalRecords = ids.TotalRecords;
            return result;
        }

        /// <summary>
        /// Loads posts one at a time in ID order and skips IDs whose post isn't found, so a page
        /// can hold fewer posts than its page size.
        /// </summary>
        private static List<BlogThread> GetThreads(List<int> threadIDs)
        {
            List<BlogThread> threads = new List<BlogThread>();
            foreach (int id in threadIDs)
            {
                BlogThread thread = GetThread(id, null, false);
                if (thread != null)
                    threads.Add(thread);
            }
            return threads;
        }

        #endregion

        #region Rating and privacy

        /// <summary>
        /// 为日志评分
        /// </summary>
        public static void Rate(Rating rating)
        {
            // Stores the rating first, then raises the rating event with the blog application ID.
            BlogDataProvider.Instance().Rate(rating);
            ApplicationSupportEvents.Rate(rating, DalroNia.Configuration.ApplicationIDs.Instance().Blog());
        }

        /// <summary>
        /// 日志的评分记录
        /// </summary>
        public static IList<Rating> GetRatings(int threadID, int topNumber)
        {
            return BlogDataProvider.Instance().GetRatings(threadID, topNumber);
        }

        /// <summary>
        /// 验证访问密码
        /// </summary>
        public static bool ValidPrivacyPassword(string password, string threadPassword)
        {
            // Null counts as empty on both sides and the comparison is ordinal, so case matters.
            // "Abc" doesn't match "abc", and null matches "".
            return string.Equals(password ?? string.Empty, threadPassword ?? string.Empty, StringComparison.Ordinal);
        }

        #endregion
    }
}

/*
 * Declares the abstract storage contract for blog threads, comments, footprints, thread types,
 * sections, ratings and counters, and loads the implementation named in configuration. The static
 * constructor looks up the provider entry named by BlogDataProviderName and creates it through
 * DataProviders.CreateInstance. It keeps that object for Instance() to return to every caller. The
 * virtual Weblog methods map the older Weblog model onto BlogSection and send every read and write
 * through the abstract section methods, so a concrete provider only implements the BlogSection
 * side. The static Populate methods turn the current row of an IDataReader into entity objects
 * that implementations can share.
 */
using System;
using System.Collections.Generic;
using System.Data;
using DalroNia.Common;
using DalroNia.Application;
using DalroNia.Configuration;

namespace DalroNia.Blog
{
    /// <summary>
    /// 博客数据提供者
    /// </summary>
    public abstract class BlogDataProvider
    {
        #region Instance

        /// <summary>
        /// Key of the entry in PRIBENIXConfig.Providers that the static constructor resolves;
        /// changing it changes which configured provider is loaded.
        /// </summary>
        public static readonly string BlogDataProviderName = "BlogDataProvider";

        /// <summary>
        /// Assigned only by the static constructor and handed out unchanged by Instance(), so the
        /// provider is fixed once the type has been initialised.
        /// </summary>
        private static BlogDataProvider _defaultInstance = null;

        /// <summary>
        /// Runs once, before the type is first used; any exception thrown here surfaces as a
        /// TypeInitializationException and leaves the type unusable for the rest of the AppDomain.
        /// </summary>
        static BlogDataProvider()
        {
            PRIBENIXConfig config = PRIBENIXConfig.Instance();
            Provider pd = config.Providers[BlogDataProviderName];
            // The as cast gives null instead of throwing when the created object is not a
            // BlogDataProvider, and Instance() then returns null.
            _defaultInstance = DataProviders.CreateInstance(pd) as BlogDataProvider;
        }

        /// <summary>
        /// 配置中的默认数据提供者
        /// </summary>
        public static BlogDataProvider Instance()
        {
            // The same static object is returned to every caller on every thread.
            return _defaultInstance;
        }

        #endregion

        #region Abstract Methods

                public abstract BlogThread CreateUpdateThread(BlogThread thread, DataProviderAction action);

                public abstract void DeleteThread(int threadID);

                public abstract BlogThread GetBlogThread(int threadID);

                /// <summary>
                /// BlogThread.GetBody calls this when the thread's body field is still null,
                /// passing readFromWriteDB straight through, and caches whatever comes back on the
                /// thread.
                /// </summary>
                public abstract string GetBlogThreadBody(int threadID, bool readFromWriteDB);

                public abstract BlockPagingID GetBlogThreadIDsSortBy(int? categoryID, string tagName, BlogThreadSortBy sortBy, int maxRecords, PrivacyStatusesForDisplay? privacyStatusForDisplay, AuditingStatusesForDisplay? auditingStatusForDisplay);

                public abstract BlockPagingID GetBlogThreadIDsForAdmin(int maxRecords, int pageSize, int pageIndex, AuditingStatusesForDisplay? auditingStatusForDisplay, int ownerUserID, string subjectKeywords);

                public abstract BlockPagingID GetBlogThreadIDs(int ownerUserID, string tagName, int? userCategoryID, PrivacyStatusesForDisplay? privacyStatusForDisplay, AuditingStatusesForDisplay? auditingStatusForDisplay, bool readFromWriteDB, int maxRecords, int pageSize, int pageIndex);

                public abstract BlockPagingID GetBlogThreadIDsForDate(int ownerUserID, BlogThreadArchiveTypes blogThreadsListType, DateTime dateFilter, PrivacyStatusesForDisplay? privacyStatusForDisplay, AuditingStatusesForDisplay? auditingStatusForDisplay, int maxRecords, int pageSize, int pageIndex);

                public abstract void UpdateThreadAuditingStatus(List<int> threadIDs, AuditingStatuses auditingStatus);

                public abstract void UpdateThreadPrivacyStatus(List<int> threadIDs, PrivacyStatuses privacyStatus);

                public abstract void UpdateThreadsSiteCategory(List<int> threadIDs, int siteCategoryID);

                public abstract void UpdateThreadsUserCategory(List<int> threadIDs, int userCategoryID);

                public abstract void SetSticky(List<int> threadIDs, int specialOrder);

                public abstract void SetEssential(List<int> threadIDs, bool isEssential);

                public abstract BlogComment CreateUpdateComment(BlogComment post, DataProviderAction action);

                public abstract void DeleteComment(int postID);

                public abstract void ApproveComments(List<int> postIDs, bool isApproved);

                public abstract void UpdateCommentAuditingStatus(List<int> postIDs, AuditingStatuses auditingStatus);

                public abstract BlogComment GetBlogComment(int postID);

                public abstract BlockPagingID GetBlogCommentIDsOfThread(AuditingStatusesForDisplay auditingStatusForDisplay, int maxRecords, int pageSize, int pageIndex, int threadID);

                public abstract BlockPagingID GetBlogCommentIDs(int ownerUserID, ApprovalStatuses? approvalStatus, AuditingStatusesForDisplay? auditingStatusForDisplay, bool readFromWriteDB, int maxRecords, int pageSize, int pageIndex);

                public abstract BlockPagingID GetBlogCommentIDsForAdmin(int maxRecords, int pageSize, int pageIndex, AuditingStatusesForDisplay? auditingStatusForDisplay, int userID, string bodyKeywords);

                public abstract BlockPagingID GetCommentReplayIDsOfComment(AuditingStatusesForDisplay auditingStatusForDisplay, int maxRecords, int commentID);

                public abstract void UpdateBlogThreadSiteCategories(int fromSiteCategoryID, int toSiteCategoryID);

                public abstract void CreateFootPrint(FootPrint footPrint);

                public abstract void DeleteFootPrint(int footPrintID);

                public abstract void DeleteFootPrints(int threadID);

                public abstract bool IsExistsFootPrint(int threadID, int userID);

                public abstract FootPrint GetFootPrint(int footPrintID);

                public abstract List<FootPrint> GetFootPrints(int threadID);

                public abstract void CreateBlogThreadType(BlogThreadType blogThreadType);

                public abstract void UpdateBlogThreadType(BlogThreadType blogThreadType);

                public abstract void DeleteBlogThreadType(int blogThreadTypeID);

                public abstract BlogThreadType GetBlogThreadType(int blogThreadTypeID);

                public abstract List<BlogThreadType> GetAllBlogThreadType();

                /// <summary>
                /// Called by CreateUpdateWeblog and by BlogSections.Create and Update;
                /// CreateUpdateWeblog ignores the return value and reads DateCreated from the
                /// section object it passed in.
                /// </summary>
                public abstract BlogSection CreateUpdateBlogSection(BlogSection blogSection, DataProviderAction action);

                /// <summary>
                /// Keyed by the owning user's ID; DeleteWeblog forwards its ownerUserID here.
                /// </summary>
                public abstract void DeleteBlogSection(int userID);

                /// <summary>
                /// Keyed by owner user ID; GetWeblog and BlogSections.GetSection hand a null result
                /// straight back to their callers.
                /// </summary>
                public abstract BlogSection GetBlogSection(int ownerUserID);

                /// <summary>
                /// The IDs in the block are owner user IDs, because GetWeblogs and BlogSections
                /// pass them to GetWeblog and GetSection. maxRecords caps the block, and the
                /// block's TotalRecords is copied into the paged results built from it.
                /// </summary>
                public abstract BlockPagingID GetBlogSectionIDsSortBy(BlogSectionSortBy sortBy, int maxRecords, BlogActiveStatus? blogActiveStatus, bool onlyShowHasContent);

                public abstract BlockPagingID GetBlogSectionIDsOfFriends(int userID);

                public abstract List<ArchiveDataItem> GetStatByMonths(int ownerUserID);

                public abstract Dictionary<int, ArchiveDataItem> GetStatByMonth(int ownerUserID, DateTime month);

                public abstract void Rate(Rating rating);

                public abstract List<Rating> GetRatings(int itemID, int topNumber);

                public abstract void SaveBlogSectionCounterQueue(Dictionary<int, int> countObjects);

                public abstract void ExecBlogSectionResetStatistics(List<int> list);

                public abstract void SaveBlogThreadCounterQueue(Dictionary<int, int> rssViewCounts, Dictionary<int, int> webViewCounts);

                public abstract void DeleteUserAndReassignContent(int userID, string reassignUserName);

                public abstract void ExecuteStatistics();

                /// <summary>
                /// Keys of the returned dictionary are the BlogManageableCounts values.
                /// </summary>
                public abstract Dictionary<BlogManageableCounts, int> GetManageableCounts();

        #endregion

        #region Weblog（旧模型，与 BlogSection 同一张表）

        /// <summary>
        /// Copies the owner, name, description, the two flags and the extended attributes into a
        /// new BlogSection and saves it with the given action; counters on that section stay at
        /// their defaults. Only DateCreated is copied back, and the same weblog instance is
        /// returned.
        /// </summary>
        public virtual Weblog CreateUpdateWeblog(Weblog weblog, DataProviderAction action)
        {
            BlogSection section = new BlogSection();
            section.OwnerUserID = weblog.OwnerUserID;
            section.SectionName = weblog.WeblogName;
            section.Description = weblog.Description;
            section.IsActive = weblog.IsActive;
            section.EnableSearch = weblog.EnableSearch;
            section.SetSerializerData(weblog.GetSerializerData());
            CreateUpdateBlogSection(section, action);
            weblog.DateCreated = section.DateCreated;
            return weblog;
        }

        public virtual void DeleteWeblog(int ownerUserID)
        {
            DeleteBlogSection(ownerUserID);
        }

        /// <summary>
        /// Returns null when no section exists for the owner; otherwise builds a fresh Weblog from
        /// the section's columns, counters and extended attributes.
        /// </summary>
        public virtual Weblog GetWeblog(int ownerUserID)
        {
            BlogSection section = GetBlogSection(ownerUserID);
            if (section == null)
                return null;
            Weblog weblog = new Weblog();
            weblog.OwnerUserID = section.OwnerUserID;
            weblog.WeblogName = section.SectionName;
            weblog.Description = section.Description;
            weblog.IsActive = section.IsActive;
            weblog.EnableSearch = section.EnableSearch;
            weblog.DateCreated = section.DateCreated;
            weblog.MostRecentPostDate = section.MostRecentPostDate;
            weblog.ThreadCount = section.ThreadCount;
            weblog.CommentCount = section.CommentCount;
            weblog.Points = section.Points;
            weblog.HitTimes = section.HitTimes;
            weblog.SetSerializerData(section.GetSerializerData());
            return weblog;
        }

        /// <summary>
        /// Fetches the block of section IDs, keeps either one page or all of it, then loads each
        /// Weblog separately, so one GetBlogSection call is made per ID.
        /// </summary>
        public virtual PagingDataSet<Weblog> GetWeblogs(WeblogQuery query)
        {
            BlogSectionSortBy sortBy;
            // Translates the Weblog sort option into a section sort: WeekHitTimes becomes
            // StageHitTimes, and any value without a case here falls back to CreateDate.
            switch (query.SortBy)
            {
                case SortBlogsBy.Points: sortBy = BlogSectionSortBy.Points; break;
                case SortBlogsBy.PostCount: sortBy = BlogSectionSortBy.ThreadCount; break;
                case SortBlogsBy.CommentCount: sortBy = BlogSectionSortBy.CommentCount; break;
                case SortBlogsBy.WeekHitTimes: sortBy = BlogSectionSortBy.StageHitTimes; break;
                case SortBlogsBy.HitTimes: sortBy = BlogSectionSortBy.HitTimes; break;
                default: sortBy = BlogSectionSortBy.CreateDate; break;
            }
            BlockPagingID ids = GetBlogSectionIDsSortBy(sortBy, query.MaxRecords, query.ActiveStatus, query.OnlyShowHasContent);
            // With paging off, every ID in the block is loaded, yet PageIndex and PageSize are
            // still copied into the result below.
            List<int> pageIDs = query.EnablePaging ? ids.GetPagingIDs(query.PageSize, query.PageIndex) : ids.GetAll();
            List<Weblog> weblogs = new List<Weblog>();
            foreach (int id in pageIDs)
            {
                Weblog weblog = GetWeblog(id);
                // IDs whose section no longer resolves are dropped, so a page can hold fewer items
                // than PageSize: if 2 of 20 page IDs return null, the page holds 18 weblogs.
                if (weblog != null)
                    weblogs.Add(weblog);
            }
            PagingDataSet<Weblog> result = new PagingDataSet<Weblog>(weblogs);
            result.PageIndex = query.PageIndex;
            result.PageSize = query.PageSize;
            // The total comes from the ID block, not from the number of weblogs actually loaded.
            result.TotalRecords = ids.TotalRecords;
            return result;
        }

        #endregion

        #region Populate

        /// <summary>
        /// Reads only the current row, so the caller must already have moved the reader onto it
        /// with Read(); every column is looked up by name.
        /// </summary>
        public static BlogThread PopulateBlogThreadFromIDataReader(IDataReader dr)
        {
            BlogThread thread = new BlogThread();
            thread.ThreadID = Convert.ToInt32(dr["ThreadID"]);
            thread.OwnerUserID = Convert.ToInt32(dr["OwnerUserID"]);
            thread.Author = Convert.ToString(dr["Author"]);
            thread.Subject = Convert.ToString(dr["Subject"]);
            thread.Excerpt = Convert.ToString(dr["Excerpt"]);
            thread.BlogThreadTypeID = Convert.ToInt32(dr["BlogThreadTypeID"]);
            // The enum casts accept any integer in the column without checking it against the
            // defined values.
            thread.PrivacyStatus = (PrivacyStatuses)Convert.ToInt32(dr["PrivacyStatus"]);
            thread.SiteCategoryID = Convert.ToInt32(dr["SiteCategoryID"]);
            thread.UserCategoryID = Convert.ToInt32(dr["UserCategoryID"]);
            thread.IsEssential = Convert.ToBoolean(dr["IsEssential"]);
            thread.SpecialOrder = Convert.ToInt32(dr["SpecialOrder"]);
            thread.StickyDate = Convert.ToDateTime(dr["StickyDate"]);
            thread.AuditingStatus = (AuditingStatuses)Convert.ToInt32(dr["AuditingStatus"]);
            thread.UserHostAddress = Convert.ToString(dr["UserHostAddress"]);
            thread.PostDate = Convert.ToDateTime(dr["PostDate"]);
            thread.LastRepliedDate = Convert.ToDateTime(dr["LastRepliedDate"]);
            thread.CommentCount = Convert.ToInt32(dr["CommentCount"]);
            thread.HitTimes = Convert.ToInt32(dr["HitTimes"]);
            thread.TotalRatings = Convert.ToInt32(dr["TotalRatings"]);
            // Filling the body here fills the thread's body cache, so Body and GetBody will not
            // call GetBlogThreadBody again. A DBNull body becomes an empty string through
            // Convert.ToString, and that also counts as loaded.
            thread.BodyForDataTransmission = Convert.ToString(dr["Body"]);
            thread.SetSerializerData(CommonDataProvider.PopulateSerializerDataFromIDataReader(dr));
            return thread;
        }

        public static BlogComment PopulateBlogCommentFromIDataReader(IDataReader dr)
        {
            BlogComment comment = new BlogComment();
            comment.PostID = Convert.ToInt32(dr["PostID"]);
            comment.ThreadID = Convert.ToInt32(dr["ThreadID"]);
            comment.ParentID = Convert.ToInt32(dr["ParentID"]);
            comment.OwnerUserID = Convert.ToInt32(dr["OwnerUserID"]);
            comment.UserID = Convert.ToInt32(dr["UserID"]);
            comment.Author = Convert.ToString(dr["Author"]);
            comment.Subject = Convert.ToString(dr["Subject"]);
            comment.Body = Convert.ToString(dr["Body"]);
            comment.IsApproved = Convert.ToBoolean(dr["IsApproved"]);
            comment.AuditingStatus = (AuditingStatuses)Convert.ToInt32(dr["AuditingStatus"]);
            comment.TitleUrl = Convert.ToString(dr["TitleUrl"]);
            comment.UserHostAddress = Convert.ToString(dr["UserHostAddress"]);
            comment.PostDate = Convert.ToDateTime(dr["PostDate"]);
            comment.SetSerializerData(CommonDataProvider.PopulateSerializerDataFromIDataReader(dr));
            return comment;
        }

        public static FootPrint PopulateFootPrintFromIDataReader(IDataReader dr)
        {
            FootPrint footPrint = new FootPrint();
            footPrint.FootPrintID = Convert.ToInt32(dr["FootPrintID"]);
            footPrint.UserID = Convert.ToInt32(dr["UserID"]);
            footPrint.Author = Convert.ToString(dr["Author"]);
            footPrint.ThreadID = Convert.ToInt32(dr["ThreadID"]);
            footPrint.DateCreated = Convert.ToDateTime(dr["DateCreated"]);
            return footPrint;
        }

        public static BlogThreadType PopulateBlogThreadTypeFromIDataReader(IDataReader dr)
        {
            BlogThreadType type = new BlogThreadType();
            type.TypeID = Convert.ToInt32(dr["TypeID"]);
            type.TypeName = Convert.ToString(dr["TypeName"]);
            return type;
        }

        public static BlogSection PopulateBlogSectionFromIDataReader(IDataReader dr)
        {
            BlogSection section = new BlogSection();
            section.OwnerUserID = Convert.ToInt32(dr["OwnerUserID"]);
            section.SectionName = Convert.ToString(dr["SectionName"]);
            section.Description = Convert.ToString(dr["Description"]);
            section.IsActive = Convert.ToBoolean(dr["IsActive"]);
            section.EnableSearch = Convert.ToBoolean(dr["EnableSearch"]);
            section.DateCreated = Convert.ToDateTime(dr["DateCreated"]);
            // Convert.ToDateTime throws on DBNull, so a NULL column leaves MostRecentPostDate at
            // default(DateTime).
            if (dr["MostRecentPostDate"] != DBNull.Value)
                section.MostRecentPostDate = Convert.ToDateTime(dr["MostRecentPostDate"]);
            section.ThreadCount = Convert.ToInt32(dr["ThreadCount"]);
            section.CommentCount = Convert.ToInt32(dr["CommentCount"]);
            section.Points = Convert.ToInt32(dr["Points"]);
            section.HitTimes = Convert.ToInt32(dr["HitTimes"]);
            section.StageHitTimes = Convert.ToInt32(dr["StageHitTimes"]);
            section.SetSerializerData(CommonDataProvider.PopulateSerializerDataFromIDataReader(dr));
            return section;
        }

        public static Rating PopulateRatingFromIDataReader(IDataReader dr)
        {
            Rating rating = new Rating();
            // The row's ThreadID column fills the generic ItemID of the rating.
            rating.ItemID = Convert.ToInt32(dr["ThreadID"]);
            rating.UserID = Convert.ToInt32(dr["UserID"]);
            rating.Author = Convert.ToString(dr["Author"]);
            rating.Rate = Convert.ToInt32(dr["Rate"]);
            return rating;
        }

        #endregion
    }
}

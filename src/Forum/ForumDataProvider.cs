/*
 * Defines the abstract data-access contract for the forum and holds the one shared instance of it.
 * A static constructor looks up the provider entry named by ForumDataProviderName in
 * PRIBENIXConfig, builds it with DataProviders.CreateInstance and stores it in a static field that
 * Instance() returns, so callers do not construct providers themselves. Concrete subclasses
 * implement the abstract members for sections, threads, categories, posts, user data, groups,
 * counters, ratings, exchanges, user removal and statistics resets. They turn result rows into
 * entities with the static Populate helpers below. Thread and post rows share one mapping routine,
 * so a thread row must also carry every post column.
 */
using System;
using System.Collections.Generic;
using System.Data;
using DalroNia.Common;
using DalroNia.Application;
using DalroNia.Configuration;

namespace DalroNia.Forum
{
    /// <summary>
    /// All storage work is abstract here; the class itself supplies only the shared instance and
    /// the row-mapping helpers.
    /// </summary>
    public abstract class ForumDataProvider
    {
        #region Forum Sections

        /// <summary>
        /// Creation and update share one entry point, and the DataProviderAction argument tells the
        /// implementation which one to perform.
        /// </summary>
        public abstract ForumSection CreateUpdateSection(ForumSection section, DataProviderAction action);

        public abstract void DeleteSection(int sectionID);

        /// <summary>
        /// Merge from Section to Section
        /// </summary>
        /// <param name="fromSectionID"></param>
        /// <param name="toSectionID"></param>
        public abstract void MergeSection(int fromSectionID, int toSectionID);

        /// <summary>
        /// Move Section Tree to other Parent Section
        /// </summary>
        /// <param name="fromSectionID">Moved Parent Section</param>
        /// <param name="toSectionID">To Section</param>
        public abstract void MoveSection(int fromSectionID, int toSectionID);

        public abstract int GetGroupIDBySectionID(int sectionID);

        /// <summary>
        /// Return all section of the ForumGroup
        /// </summary>
        /// <param name="groupID"></param>
        /// <returns></returns>
        public abstract List<ForumSection> GetSectionsOfGroup(int groupID, out int maxDepth, bool isReadFromWriteDB);

        #endregion

        #region Threads

        /// <summary>
        /// Follows the same create-or-update pattern as CreateUpdateSection, with the action
        /// argument choosing the operation and a ForumThread coming back.
        /// </summary>
        public abstract ForumThread CreateUpadateThread(ForumThread thread, DataProviderAction action);

        /// <summary>
        /// Move To Another Section
        /// </summary>
        /// <param name="threadID"></param>
        /// <param name="moveToSectionID"></param>
        public abstract void MoveThread(int threadID, int moveToSectionID);

        /// <summary>
        /// Merge Threads To Other Group
        /// </summary>
        /// <param name="SectionIDs"></param>
        /// <param name="toGroupID"></param>
        public abstract void MergeThreads(List<int> SectionIDs, int toGroupID);

        /// <summary>
        /// The flag is passed in rather than implied, so the same call can both set and clear
        /// essential status.
        /// </summary>
        public abstract void SetEssential(int threadID, bool isEssential);

        public abstract ForumThread GetThread(int threadID);

        /// <summary>
        /// ownerUserID's threadIDs
        /// </summary>
        /// <param name="ownerUserID"></param>
        /// <param name="groupID"></param>
        /// <param name="isFriend"></param>
        /// <param name="presentAreaID">null is get all</param>
        /// <param name="auditingStatusForDisplay">null is all</param>
        /// <param name="readFromWriteDB"></param>
        /// <param name="maxRecords"></param>
        /// <param name="pageSize"></param>
        /// <param name="pageIndex"></param>
        /// <returns></returns>
        public abstract BlockPagingID GetUserThreadIDs(int ownerUserID, int? groupID, bool isFriend, int? presentAreaID, AuditingStatusesForDisplay? auditingStatusForDisplay, bool readFromWriteDB, int maxRecords, int pageSize, int pageIndex);

        /// <summary>
        /// Get Thread IDs Sort By.
        /// </summary>
        /// <param name="sortBy">Sort by</param>
        /// <param name="groupID"></param>
        /// <param name="presentAreaID"></param>
        /// <param name="isEssential">if not need,set isEssential = null</param>
        /// <param name="maxRecords"></param>
        /// <param name="auditingStatusForDisplay">null is all</param>
        /// <returns></returns>
        public abstract BlockPagingID GetThreadIDsSortBy(ForumThreadSortBy sortBy, int? groupID, int presentAreaID, bool? isEssential, int maxRecords, AuditingStatusesForDisplay? auditingStatusForDisplay);

        /// <summary>
        /// Get Thread IDs of Section Sort By
        /// </summary>
        /// <param name="sectionID"></param>
        /// <param name="auditingStatusForDisplay">null is all</param>
        /// <param name="categoryID"></param>
        /// <param name="isSticky"></param>
        /// <param name="dateScope"></param>
        /// <param name="sortBy"></param>
        /// <param name="isEssential">if null is ignored</param>
        /// <param name="maxRecords"></param>
        /// <param name="pageSize"></param>
        /// <param name="pageIndex"></param>
        /// <returns></returns>
        public abstract BlockPagingID GetThreadIDsOfSection(int sectionID, int? categoryID, bool? isSticky, ForumDateScopes? dateScope, ForumThreadSortBy sortBy, bool? isEssential, AuditingStatusesForDisplay? auditingStatusForDisplay, int maxRecords, int pageSize, int pageIndex);

        /// <summary>
        /// The nullable filters follow the convention documented on the other ID queries in this
        /// class, where null means no restriction, and the three paging arguments produce a
        /// BlockPagingID.
        /// </summary>
        public abstract BlockPagingID GetThreadIDsForManage(string subjectKeyword, int? groupID, int? sectionID, int? SponsorUserID, int? presentAreaIDs, AuditingStatusesForDisplay? auditingStatusesForDisplay, int maxRecords, int pageSize, int pageIndex);

        /// <summary>
        /// Set Lock Status, Increase Section Counts
        /// </summary>
        /// <param name="threadID"></param>
        /// <param name="isLocked"></param>
        public abstract void SetLock(int threadID, bool isLocked);

        /// <summary>
        /// The stamp is a plain integer here; the thread mapper reads it back from the StampID
        /// column.
        /// </summary>
        public abstract void SetStamp(int threadID, int stampID);

        #endregion

        #region Thread Category

        /// <summary>
        /// Categories are scoped to one section, so the list is looked up by sectionID rather than
        /// by group.
        /// </summary>
        public abstract List<ForumThreadCategory> GetForumThreadCategories(int sectionID);

        public abstract ForumThreadCategory GetForumThreadCategory(int categoryID);

        public abstract void DeleteForumThreadCategory(int categoryID);

        /// <summary>
        /// Returns void, unlike the section, thread and post create-update methods, which return
        /// the entity.
        /// </summary>
        public abstract void CreateUpdateForumThreadCategory(ForumThreadCategory category, DataProviderAction dataProviderAction);

        #endregion

        #region Posts

        public abstract ForumPost CreateUpdatePost(ForumPost post, DataProviderAction action);

        public abstract void DeletePost(int postID);

        /// <summary>
        /// Applies one AuditingStatuses value to every post ID in the list in a single call, rather
        /// than one call per post.
        /// </summary>
        public abstract void UpdatePostsAuditingStatus(List<int> postIDs, AuditingStatuses auditingStatus);

        public abstract ForumPost GetPost(int postID);


        /// <summary>
        /// Get Post IDs of Context which user can Manage (ThreadID must in SectionIDs or ownerUserID = userID)
        /// </summary>
        /// <param name="bodyKeyword"></param>
        /// <param name="groupID"></param>
        /// <param name="threadID"></param>
        /// <param name="userID"></param>
        /// <param name="sectionIDs"></param>
        /// <param name="auditingStatusForDisplay"></param>
        /// <param name="maxRecords"></param>
        /// <param name="pageSize"></param>
        /// <param name="pageIndex"></param>
        /// <returns></returns>
        public abstract BlockPagingID GetPostIDsForManage(string bodyKeyword, int? groupID, int? threadID, int? userID, IList<int> sectionIDs, AuditingStatusesForDisplay? auditingStatusForDisplay, int maxRecords, int pageSize, int pageIndex);

        /// <summary>
        /// Get PostIDs of Thread, Order by PostID
        /// </summary>
        /// <param name="threadID"></param>
        /// <param name="replyUserID"></param>
        /// <param name="isDesc"></param>
        /// <param name="maxRecords">if 0 is retrive all records.</param>
        /// <param name="pageSize"></param>
        /// <param name="pageIndex"></param>
        /// <returns></returns>
        public abstract BlockPagingID GetPostIDsOfThread(int threadID, int? replyUserID, bool isDesc, int maxRecords, int pageSize, int pageIndex);

        /// <summary>
        /// Takes the same filters as GetUserThreadIDs except the group, so isFriend, presentAreaID,
        /// the auditing status and readFromWriteDB are read the same way there.
        /// </summary>
        public abstract BlockPagingID GetUserPostIDs(int ownerUserID, bool isFriend, int? presentAreaID, AuditingStatusesForDisplay? auditingStatusForDisplay, bool readFromWriteDB, int maxRecords, int pageSize, int pageIndex);

        /// <summary>
        /// Get All Reply UserIDs of Thread Order by Post.DateCreated
        /// </summary>
        /// <param name="threadID"></param>
        /// <returns></returns>
        public abstract IList<int> GetReplyUserIDsOfThread(int threadID);

        /// <summary>
        /// Get PostIds of one Group Order By PostID
        /// </summary>
        /// <param name="groupID"></param>
        /// <param name="maxRecords"></param>
        /// <param name="pageSize"></param>
        /// <param name="pageIndex"></param>
        /// <returns></returns>
        public abstract BlockPagingID GetPostIDsOfGroup(int groupID, int maxRecords, int pageSize, int pageIndex);

        #endregion

        #region UserDatas

        /// <summary>
        /// Takes only an integer amount, so points can be changed without loading or saving the
        /// whole ForumUserData.
        /// </summary>
        public abstract void ChangeExperiencePoints(int userID, int changedPoints);

        /// <summary>
        /// Accepts the whole ForumUserData object, while ChangeExperiencePoints above updates only
        /// the points.
        /// </summary>
        public abstract void UpdateUserData(ForumUserData userData);

        public abstract ForumUserData GetUserData(int userID);

        /// <summary>
        /// Get UserIDs order by Sortby. 
        /// MaxRecords = 0, return all.
        /// </summary>
        /// <param name="sortBy"></param>
        /// <param name="maxRecords"></param>
        /// <returns></returns>
        public abstract BlockPagingID GetUserDataSortBy(ForumUserDataSortBy sortBy, int maxRecords);

        #endregion

        #region ForumSectionGroups

        /// <summary>
        /// Get Group
        /// </summary>
        /// <param name="groupID"></param>
        /// <returns></returns>
        public abstract ForumSectionGroup GetGroup(int groupID);
        /// <summary>
        /// Unlike sections and threads, groups are also deleted through this single method, with
        /// dataProviderAction choosing among create, update and delete.
        /// </summary>
        public abstract void CreateUpdateDeleteGroup(ForumSectionGroup group, DataProviderAction dataProviderAction);

        /// <summary>
        /// Lets a caller find the group owned by a given owner ID without loading the
        /// ForumSectionGroup itself.
        /// </summary>
        public abstract int GetGroupIDByOwnerID(int ownerID);

        public abstract IList<int> GetSiteGroupIDs();

        #endregion

        #region Counters

        /// <summary>
        /// Save rssViewCounts and webViewCounts to queue
        /// key is ThreadID, value is Add Count.
        /// </summary>
        public abstract void SaveForumThreadCounterQueue(Dictionary<int, int> rssViewCounts, Dictionary<int, int> webViewCounts);

        #endregion

        #region Ratings

        public abstract void Rate(Rating rating);

        /// <summary>
        /// topNumber caps how many ratings come back; PopulateRatingFromIDataReader shows the row
        /// shape these ratings map from.
        /// </summary>
        public abstract List<Rating> GetRatings(int itemID, int topNumber);

        #endregion

        #region ThreadExchanges

        public abstract void CreateThreadExchange(ForumThreadExchange exchange);

        /// <summary>
        /// Deletes every exchange of a thread at once, keyed by thread ID rather than by individual
        /// exchange.
        /// </summary>
        public abstract void DeleteThreadExchanges(int threadID);

        public abstract IList<ForumThreadExchange> GetThreadExchanges(int threadID);

        #endregion

        #region DeleteUser&ReplaceUser

        public abstract void DeleteUser(int userID);

        /// <summary>
        /// The receiving account is given by user name, not ID, unlike every other user parameter
        /// in this class.
        /// </summary>
        public abstract void DeleteUserAndReassignContent(int userID, string reassignUserName);

        #endregion

        #region autoStatistics

        /// <summary>
        /// Both reset methods take ID lists so several groups or sections can be recomputed in one
        /// call; the section mapper marks ThreadCount, PostCount and TodayPostCount as the
        /// resettable fields.
        /// </summary>
        public abstract void ExecForumSectionGroupResetStatistics(List<int> list);
        public abstract void ExecForumSectionResetStatistics(List<int> list);

        #endregion
        /// <summary>
        /// Takes no filters and returns its counts keyed by ForumManageableCounts.
        /// </summary>
        public abstract Dictionary<ForumManageableCounts, int> GetManageableCounts();

        /// <summary>
        /// Key used to find this provider's entry in config.Providers; the configuration must
        /// contain an entry under this exact name.
        /// </summary>
        public static readonly string ForumDataProviderName = "ForumDataProvider";
        /// <summary>
        /// The runtime runs a static constructor once, before any static member is used, so
        /// Instance() always sees the result of CreateDefaultProvider. If creation throws, the
        /// error surfaces as a TypeInitializationException and the type stays unusable for the rest
        /// of the application domain.
        /// </summary>
        static ForumDataProvider()
        {
            CreateDefaultProvider();
        }

        /// <summary>
        /// Marked volatile so that a read on any thread observes the write made during type
        /// initialization rather than a stale cached value.
        /// </summary>
        private static volatile ForumDataProvider defaultInstance = null;
        /// <summary>
        /// No lazy creation or locking happens here; the static constructor has already filled the
        /// field.
        /// </summary>
        public static ForumDataProvider Instance()
        {
            return defaultInstance;
        }
        /// <summary>
        /// The "as" cast yields null instead of throwing when the configured type does not derive
        /// from ForumDataProvider, and that null is what Instance() would then return.
        /// </summary>
        private static void CreateDefaultProvider()
        {
            PRIBENIXConfig config = PRIBENIXConfig.Instance();
            // Indexes the provider collection by ForumDataProviderName, so the entry's type
            // decides which concrete subclass gets built.
            Provider p = config.Providers[ForumDataProviderName];
            defaultInstance = DataProviders.CreateInstance(p) as ForumDataProvider;
        }


        /// <summary>
        /// Maps the reader's current row, so the caller must already have called Read and the row
        /// must contain every column named below. Convert.ToInt32, ToBoolean and ToDateTime throw
        /// on DBNull, so only the MostRecent* columns may be null.
        /// </summary>
        protected static ForumSection PopulateForumSectionFromIDataReader(IDataReader reader)
        {
            ForumSection section = new ForumSection();
            section.SectionID = Convert.ToInt32(reader["SectionID"]);
            section.ParentID = Convert.ToInt32(reader["ParentID"]);
            section.GroupID = Convert.ToInt32(reader["GroupID"]);
            section.ParentIDList = Convert.ToString(reader["ParentIDList"]);
            section.ChildCount = Convert.ToInt32(reader["ChildCount"]);
            section.Depth = Convert.ToInt32(reader["Depth"]);
            section.SectionName = Convert.ToString(reader["SectionName"]);
            section.Description = Convert.ToString(reader["Description"]);
            // Casting an int to an enum does no range check, so an unknown stored value still
            // becomes a ForumTypes value.
            section.ForumType = (ForumTypes)Convert.ToInt32(reader["ForumType"]);
            section.DisplayOrder = Convert.ToInt32(reader["DisplayOrder"]);
            section.IsActive = Convert.ToBoolean(reader["IsActive"]);
            section.EnaleSearch = Convert.ToBoolean(reader["EnaleSearch"]);
            section.DateCreated = Convert.ToDateTime(reader["DateCreated"]);

            // Resetable fields
            section.ThreadCount = Convert.ToInt32(reader["ThreadCount"]);
            // PostCount and TodayPostCount belong with ThreadCount to the resettable fields that
            // ExecForumSectionResetStatistics recomputes.
            section.PostCount = Convert.ToInt32(reader["PostCount"]);
            section.TodayPostCount = Convert.ToInt32(reader["TodayPostCount"]);

            //new Features
            section.ThreadCategoryStatus = (ThreadCategoryStatuses)Convert.ToInt32(reader["ThreadCategoryStatus"]);
            // DBNull.ToString() gives an empty string, so a null LogoUrl becomes "" rather than
            // throwing.
            section.LogoUrl = reader["LogoUrl"].ToString();
            section.EnableAnonymousPosting = Convert.ToBoolean(reader["EnableAnonymousPosting"]);
            section.InheriteModerator = Convert.ToBoolean(reader["InheriteModerator"]);
            section.EnableRSS = Convert.ToBoolean(reader["EnableRSS"]);

            // Each MostRecent* column is guarded against DBNull, for example for a section with no
            // posts yet, and a null value leaves that property at whatever the new ForumSection
            // starts with.
            if (reader["MostRecentPostAuthor"] != DBNull.Value)
            {
                section.MostRecentPostAuthor = Convert.ToString(reader["MostRecentPostAuthor"]);
            }
            if (reader["MostRecentPostAuthorID"] != DBNull.Value)
            {
                section.MostRecentPostAuthorID = Convert.ToInt32(reader["MostRecentPostAuthorID"]);
            }
            if (reader["MostRecentPostDate"] != DBNull.Value)
            {
                section.MostRecentPostDate = Convert.ToDateTime(reader["MostRecentPostDate"]);
            }
            if (reader["MostRecentPostID"] != DBNull.Value)
            {
                section.MostRecentPostID = Convert.ToInt32(reader["MostRecentPostID"]);
            }
            if (reader["MostRecentPostSubject"] != DBNull.Value)
            {
                section.MostRecentPostSubject = Convert.ToString(reader["MostRecentPostSubject"]);
            }

            if (reader["MostRecentThreadID"] != DBNull.Value)
            {
                section.MostRecentThreadID = Convert.ToInt32(reader["MostRecentThreadID"]);
            }
            // The row must also carry the columns that
            // CommonDataProvider.PopulateSerializerDataFromIDataReader reads, since the section's
            // serialized extra data comes from the same reader.
            section.SetSerializerData(CommonDataProvider.PopulateSerializerDataFromIDataReader(reader));
            return section;
        }

        /// <summary>
        /// Maps one moderator row; Inherited is read as a column of the row itself.
        /// </summary>
        protected static ForumModerator PopulateForumModeratorFromIDataReader(IDataReader dr)
        {
            return new ForumModerator()
            {
                SectionID = Convert.ToInt32(dr["SectionID"]),
                UserID = Convert.ToInt32(dr["UserID"]),
                Inherited = Convert.ToBoolean(dr["Inherited"]),
                UserName = Convert.ToString(dr["UserName"]),
                CommonName = Convert.ToString(dr["CommonName"]),
                NickName = Convert.ToString(dr["NickName"])
            };
        }

        /// <summary>
        /// Fills the shared post columns first through PopulateForumPost, then the thread-only
        /// columns, so one row must hold both sets.
        /// </summary>
        protected static ForumThread PopulateForumThreadFromIDataReader(IDataReader reader)
        {
            ForumThread thread = new ForumThread();
            // This call compiles only because a ForumThread can be passed where a ForumPost is
            // expected, which lets both mappers share one routine.
            PopulateForumPost(reader, thread);

            // Distinguish fields
            thread.GroupID = Convert.ToInt32(reader["GroupID"]);
            thread.CategoryID = Convert.ToInt32(reader["CategoryID"]);
            thread.Price = Convert.ToInt32(reader["Price"]);
            // LastRepliedDate, StickyDate and HighlightDate are converted without DBNull checks,
            // so these columns must hold a date in every thread row.
            thread.LastRepliedDate = Convert.ToDateTime(reader["LastRepliedDate"]);
            // Only the three MostRecent* columns here are null-checked; a null value leaves the
            // thread's default in place.
            if (reader["MostRecentPostAuthor"] != DBNull.Value) thread.MostRecentPostAuthor = Convert.ToString(reader["MostRecentPostAuthor"]);
            if (reader["MostRecentPostAuthorID"] != DBNull.Value) thread.MostRecentPostAuthorID = Convert.ToInt32(reader["MostRecentPostAuthorID"]);
            if (reader["MostRecentPostID"] != DBNull.Value) thread.MostRecentPostID = Convert.ToInt32(reader["MostRecentPostID"]);
            thread.IsLocked = Convert.ToBoolean(reader["IsLocked"]);
            thread.IsEssential = Convert.ToBoolean(reader["IsEssential"]);
            thread.IsSticky = Convert.ToBoolean(reader["IsSticky"]);
            thread.StickyDate = Convert.ToDateTime(reader["StickyDate"]);
            // As with ForumType, the cast accepts any stored integer without checking it against
            // ThreadStatuses.
            thread.ThreadStatus = (ThreadStatuses)Convert.ToInt32(reader["ThreadStatus"]);
            thread.EmoticonID = Convert.ToInt32(reader["EmoticonID"]);
            thread.HitTimes = Convert.ToInt32(reader["HitTimes"]);
            thread.ReplyCount = Convert.ToInt32(reader["ReplyCount"]);
            thread.RssViewTimes = Convert.ToInt32(reader["RssViewTimes"]);
            thread.RatingSum = Convert.ToInt32(reader["RatingSum"]);
            thread.TotalRatings = Convert.ToInt32(reader["TotalRatings"]);
            thread.IsHidden = Convert.ToBoolean(reader["IsHidden"]);
            thread.HighlightDate = Convert.ToDateTime(reader["HighlightDate"]);
            thread.StageHitTimes = Convert.ToInt32(reader["StageHitTimes"]);
            thread.StampID = Convert.ToInt32(reader["StampID"]);
            // PrevThreadID and NextThreadID come straight from the row, so the query must supply
            // neighbour IDs as non-null integers.
            thread.PrevThreadID = Convert.ToInt32(reader["PrevThreadID"]);
            thread.NextThreadID = Convert.ToInt32(reader["NextThreadID"]);
            thread.AttachmentFilename = Convert.ToString(reader["AttachmentFilename"]);

            return thread;
        }

        /// <summary>
        /// Builds a plain ForumPost from the same shared mapping that threads use, without reading
        /// any thread-only column.
        /// </summary>
        protected static ForumPost PopulateForumPostFromIDataReader(IDataReader reader)
        {
            ForumPost post = new ForumPost();
            PopulateForumPost(reader, post);

            return post;
        }

        /// <summary>
        /// Private and shared by the post and thread mappers; it writes into the object it is given
        /// instead of creating one, so each caller controls the concrete type.
        /// </summary>
        private static void PopulateForumPost(IDataReader reader, ForumPost forumPost)
        {
            forumPost.PostID = Convert.ToInt32(reader["PostID"]);
            forumPost.ParentID = Convert.ToInt32(reader["ParentID"]);
            forumPost.ThreadID = Convert.ToInt32(reader["ThreadID"]);
            forumPost.SectionID = Convert.ToInt32(reader["SectionID"]);
            forumPost.UserID = Convert.ToInt32(reader["UserID"]);
            forumPost.Author = Convert.ToString(reader["Author"]);
            forumPost.Subject = Convert.ToString(reader["Subject"]);
            forumPost.Body = Convert.ToString(reader["Body"]);
            // The integer column is cast to AuditingStatuses without validation, like the other
            // enum fields in these mappers.
            forumPost.AuditingStatus = (AuditingStatuses)Convert.ToInt32(reader["AuditingStatus"]);
            forumPost.UserHostAddress = Convert.ToString(reader["UserHostAddress"]);
            forumPost.PostDate = Convert.ToDateTime(reader["PostDate"]);
            forumPost.HighlightStyle = reader["HighlightStyle"].ToString();
            forumPost.AttachmentFilename = Convert.ToString(reader["AttachmentFilename"]);
            // Like the section mapper, this reads the serializer columns through
            // CommonDataProvider, so post and thread queries must return them too.
            forumPost.SetSerializerData(CommonDataProvider.PopulateSerializerDataFromIDataReader(reader));
        }

        /// <summary>
        /// Public, unlike the section, moderator, thread and post mappers, so it can be used
        /// outside subclasses; ItemID is filled from the ThreadID column.
        /// </summary>
        public static Rating PopulateRatingFromIDataReader(IDataReader dr)
        {
            return new Rating()
            {
                ItemID = Convert.ToInt32(dr["ThreadID"]),
                UserID = Convert.ToInt32(dr["UserID"]),
                Author = Convert.ToString(dr["Author"]),
                Rate = Convert.ToInt32(dr["Rate"])
            };
        }

        /// <summary>
        /// Maps a category row; ThreadCount comes from the row itself.
        /// </summary>
        public static ForumThreadCategory PopulateForumThreadCategoryFromIDataReader(IDataReader dr)
        {
            return new ForumThreadCategory()
            {
                CategoryID = Convert.ToInt32(dr["CategoryID"]),
                SectionID = Convert.ToInt32(dr["SectionID"]),
                CategoryName = Convert.ToString(dr["CategoryName"]),
                CategoryDescription = Convert.ToString(dr["CategoryDescription"]),
                DisplayOrder = Convert.ToInt32(dr["DisplayOrder"]),
                ThreadCount = Convert.ToInt32(dr["ThreadCount"])
            };
        }

        /// <summary>
        /// Every column is converted without a DBNull check, so a user-data row must hold values
        /// for all five.
        /// </summary>
        public static ForumUserData PopulateForumUserDataFromIDataReader(IDataReader dr)
        {
            return new ForumUserData()
            {
                UserID = Convert.ToInt32(dr["UserID"]),
                ThreadCount = Convert.ToInt32(dr["ThreadCount"]),
                ExperiencePoints = Convert.ToInt32(dr["ExperiencePoints"]),
                Signature = Convert.ToString(dr["Signature"]),
                PostCount = Convert.ToInt32(dr["PostCount"])
            };
        }

        /// <summary>
        /// Maps a group row; PresentAreaID is read as a required integer, unlike the nullable
        /// presentAreaID filters on the query methods.
        /// </summary>
        public static ForumSectionGroup PopulateForumSectionGroupFromIDataReader(IDataReader dr)
        {
            return new ForumSectionGroup()
            {
                GroupID = Convert.ToInt32(dr["GroupID"]),
                OwnerID = Convert.ToInt32(dr["OwnerID"]),
                GroupName = Convert.ToString(dr["GroupName"]),
                PresentAreaID = Convert.ToInt32(dr["PresentAreaID"]),
                ThreadCount = Convert.ToInt32(dr["ThreadCount"]),
                PostCount = Convert.ToInt32(dr["PostCount"]),
                DisplayOrder = Convert.ToInt32(dr["DisplayOrder"])
            };
        }
    }
}

#region Using

using System;
using System.Collections.Generic;
using System.Data;
using DalroNia.Common;

#endregion

namespace DalroNia.MicroBlog
{
	/// <summary>
	/// MicroBlogs data provider manager.
	/// </summary>
	public abstract class MicroBlogDataProvider
    {
        #region Static Variables

        /// <summary>
        /// This is the key used to look up this provider's entry in PRIBENIXConfig.Providers.
        /// Renaming it changes which configuration entry is loaded.
        /// </summary>
        public static readonly string MicroBlogDataProviderName = "MicroBlogDataProvider";

        /// <summary>
        /// This is written once, from the static constructor, and read by Instance(). The volatile
        /// modifier makes every read take the field's current value rather than a cached copy.
        /// </summary>
        private static volatile MicroBlogDataProvider _defaultInstance = null;

        #endregion

        #region Constructors

        /// <summary>
        /// The static constructor runs once, before the first access to any static member, so
        /// Instance() never sees an unset field from a half-finished setup. If
        /// CreateDefaultProvider throws, the type is left unusable: every later use of
        /// MicroBlogDataProvider throws a TypeInitializationException rather than retrying.
        /// </summary>
        static MicroBlogDataProvider()
        {
            // This builds the shared provider eagerly. A configuration problem therefore shows up
            // on the first touch of this type, not on the first data call.
            CreateDefaultProvider();
        }

        #endregion
        
        #region UserData Methods

        /// <summary>
        /// Gets the user data.
        /// </summary>
        public abstract MicroBlogUserData GetUserData(int userID, bool isReadFromWriteDB);

        /// <summary>
        /// Updates the user data.
        /// </summary>
        public abstract void UpdateUserData(MicroBlogUserData userData);

        /// <summary>
        /// Gets the UserIDs that have MicroBlogs.
        /// </summary>
        public abstract BlockPagingID GetUserIDs(UserDataSortBy sortBy, int maxRecords, int pageSize, int pageIndex);
  
        #endregion

        #region MicroBlogThread Methods

        /// <summary>
        /// Creates the MicroBlog thread.
        /// </summary>
        /// <param name="thread">The MicroBlog thread.</param>
        public abstract void CreateThread(MicroBlogThread thread);

        /// <summary>
        /// Deletes the MicroBlog thread.
        /// </summary>
        /// <param name="threadID">The MicroBlog threadID.</param>
        public abstract void DeleteThread(int threadID);

        /// <summary>
        /// Updates the auditing statuses of the MicroBlogs.
        /// </summary>
        /// <param name="threadIDs">The MicroBlog threadIDs.</param>
        /// <param name="auditingStatus">The auditingStatus.</param>
        public abstract void UpdateThreadAuditingStatuses(List<int> threadIDs, AuditingStatuses auditingStatus);

        /// <summary>
        /// Updates the follow statistics.
        /// </summary>
        /// <param name="userID">The user ID.</param>
        /// <param name="followUserID">The follow user ID.</param>
        /// <param name="statistisc">The statisitic.</param>
        /// <param name="timeScopes">The time scopes.</param>
        public abstract void UpdateFollowStatistics(int userID, int followUserID, FollowStatistics statistisc, int timeScopes);

        /// <summary>
        /// Creates the favorite.
        /// </summary>
        /// <param name="userID">The userID.</param>
        /// <param name="threadID">The threadID.</param>
        public abstract void CreateFavorite(int userID, int threadID);

        /// <summary>
        /// Deletes the favorite.
        /// </summary>
        /// <param name="userID">The userID.</param>
        /// <param name="threadID">The threadID.</param>
        public abstract void DeleteFavorite(int userID, int threadID);

        /// <summary>
        /// Gets the MicroBlog thread.
        /// </summary>
        /// <param name="threadID">The threadID.</param>
        /// <returns>The MicroBlog thread.</returns>
        public abstract MicroBlogThread GetThread(int threadID);


        #region GetThreadIDs Methods

        /// <summary>
        /// Gets the ThreadIDs of managements.
        /// </summary>
        /// <param name="userID">The user ID.</param>
        /// <param name="auditingStatusForDisplay">The auditing status for display.</param>
        /// <param name="bodyKeywords">The body keywords.</param>
        /// <param name="author">The author.</param>
        /// <param name="maxRecords">The max records.</param>
        /// <param name="pageSize">Size of the page.</param>
        /// <param name="pageIndex">Index of the page.</param>
        /// <returns>The ThreadIDs</returns>
        public abstract BlockPagingID GetThreadIDsForAdmin(int userID, AuditingStatusesForDisplay? auditingStatusForDisplay, string bodyKeywords,
                string author, int maxRecords, int pageSize, int pageIndex);

        /// <summary>
        /// Gets the threadIDs.
        /// </summary>
        /// <param name="ownerUserID">The owner user ID.</param>
        /// <param name="type">The type of thread.</param>
        /// <param name="auditingStatusesForDisplay">The auditing statuses for display.</param>
        /// <param name="readFromWriteDB">if set to <c>true</c> [read from write DB].</param>
        /// <param name="maxRecords">The max records.</param>
        /// <param name="pageSize">Size of the page.</param>
        /// <param name="pageIndex">Index of the page.</param>
        /// <returns>The threadIDs.</returns>
        public abstract BlockPagingID GetThreadIDs(int ownerUserID, MicroBlogTypes? type, AuditingStatusesForDisplay? auditingStatusesForDisplay, bool readFromWriteDB, int maxRecords,
            int pageSize, int pageIndex);

        /// <summary>
        /// Gets the refer user threadIDs.
        /// </summary>
        /// <param name="ownerUserID">The owner user ID.</param>
        /// <param name="auditingStatusesForDisplay">The auditing statuses for display.</param>
        /// <param name="maxRecords">The max records.</param>
        /// <param name="pageSize">Size of the page.</param>
        /// <param name="pageIndex">Index of the page.</param>
        /// <returns>The threadIDs</returns>
        public abstract BlockPagingID GetReferUserThreadIDs(int ownerUserID, AuditingStatusesForDisplay? auditingStatusesForDisplay,
            int maxRecords, int pageSize, int pageIndex);

        /// <summary>
        /// Gets the thread IDs that sort by.
        /// </summary>
        /// <param name="sortBy">The sort by.</param>
        /// <param name="dateScopes">The date scopes.</param>
        /// <param name="auditingStatusForDisplay">The auditing status for display.</param>
        /// <param name="maxRecords">The max records.</param>
        /// <returns></returns>
        public abstract BlockPagingID GetThreadIDsSortBy(MicroBlogThreadSortBy sortBy, int? dateScopes, AuditingStatusesForDisplay? auditingStatusForDisplay,
            int maxRecords);

        /// <summary>
        /// Gets the user threadIDs collection.
        /// <remarks>
        /// Get the threadIDs that the owner user follows and self.
        /// </remarks>
        /// </summary>
        /// <param name="userID">The userID.</param>
        /// <param name="type">The type of thread.</param>
        /// <param name="categoryID">The category ID.</param>
        /// <param name="readFromWriteDB">if set to <c>true</c> [read from write DB].</param>
        /// <param name="maxRecords">The max records.</param>
        /// <param name="pageSize">Size of the page.</param>
        /// <param name="pageIndex">Index of the page.</param>
        /// <returns>The threadIDs</returns>
        public abstract BlockPagingID GetThreadIDsiOfTimeLine(int userID, MicroBlogTypes? type, int? categoryID, bool readFromWriteDB, int maxRecords,
            int pageSize, int pageIndex);

        /// <summary>
        /// Gets the favorite threadIDs of user.
        /// </summary>
        /// <param name="userID">The userID.</param>
        /// <param name="auditingStatusForDisplay">The auditing status for display.</param>
        /// <param name="maxRecords">The max records.</param>
        /// <param name="pageSize">Size of the page.</param>
        /// <param name="pageIndex">Index of the page.</param>
        /// <returns>The BlockPagingID.</returns>
        public abstract BlockPagingID GetFavoriteThreadIDsOfUser(int userID, AuditingStatusesForDisplay? auditingStatusForDisplay,
            int maxRecords, int pageSize, int pageIndex);

        /// <summary>
        /// Gets all favorite threadIDs.
        /// </summary>
        /// <param name="userID">The user ID.</param>
        /// <returns></returns>
        public abstract List<int> GetAllFavoriteThreadIDs(int userID);

        /// <summary>
        /// Creates the thread refer user.
        /// </summary>
        /// <param name="userID">The user ID.</param>
        /// <param name="threaID">The threa ID.</param>
        public abstract void CreateThreadReferUser(int userID, int threaID);

        /// <summary>
        /// Gets the all forward threadIDs.
        /// </summary>
        /// <param name="userID">The user ID.</param>
        /// <returns></returns>
        public abstract List<int> GetAllForwardThreadIDs(int userID);

        #endregion

        #endregion

        #region MicroBlogComment Methods

        /// <summary>
        /// Creates the MicroBlog comment.
        /// </summary>
        /// <param name="comment">The comment.</param>
        public abstract void CreateComment(MicroBlogComment comment);

        /// <summary>
        /// Deletes the MicroBlog comment.
        /// </summary>
        /// <param name="commentID">The comment ID.</param>
        public abstract void DeleteComment(int commentID);

        /// <summary>
        /// Updates the auditing statuses of comments.
        /// </summary>
        /// <param name="commentIDs">The comment IDs.</param>
        /// <param name="auditingStatus">The auditing status.</param>
        public abstract void UpdateCommentAuditingStatuses(List<int> commentIDs, AuditingStatuses auditingStatus);
        
        /// <summary>
        /// Gets the MicroBlog comment.
        /// </summary>
        /// <param name="commentID">The comment ID.</param>
        /// <returns>The comment</returns>
        public abstract MicroBlogComment GetComment(int commentID);


        #region GetCommentIDs methods

        /// <summary>
        /// Gets the commentIDs of thread.
        /// </summary>
        /// <param name="threadID">The threadID.</param>
        /// <param name="auditingStatusForDisplay">The auditing status for display.</param>
        /// <param name="maxRecords">The max records.</param>
        /// <param name="pageIndex">Index of the page.</param>
        /// <param name="pageSize">Size of the page.</param>
        /// <returns>The commentIDs.</returns>
        public abstract BlockPagingID GetCommentIDsOfThread(int threadID, AuditingStatusesForDisplay? auditingStatusForDisplay, int maxRecords,
            int pageIndex, int pageSize);

        /// <summary>
        /// Gets the comments for admin.
        /// </summary>
        /// <param name="userID">The user ID.</param>
        /// <param name="auditingStatusForDisplay">The auditing status for display.</param>
        /// <param name="bodyKeywords">The body keywords.</param>
        /// <param name="author">The author.</param>
        /// <param name="maxRecords">The max records.</param>
        /// <param name="pageSize">Size of the page.</param>
        /// <param name="pageIndex">Index of the page.</param>
        /// <returns>The commentIDs.</returns>
        public abstract BlockPagingID GetCommentIDsForAdmin(int userID, AuditingStatusesForDisplay? auditingStatusForDisplay, string bodyKeywords,
            string author, int maxRecords, int pageSize, int pageIndex);

        /// <summary>
        /// Gets the comment IDs of user.
        /// </summary>
        /// <param name="userID">The userID.</param>
        /// <param name="auditingStatusForDisplay">The auditing status for display.</param>
        /// <param name="maxRecords">The max records.</param>
        /// <param name="pageIndex">Index of the page.</param>
        /// <param name="pageSize">Size of the page.</param>
        /// <returns></returns>
        public abstract BlockPagingID GetCommentIDsOfUser(int userID, 
            AuditingStatusesForDisplay? auditingStatusForDisplay, int maxRecords,
            int pageIndex, int pageSize);

        /// <summary>
        /// Gets the send comment IDs of user.
        /// </summary>
        /// <param name="userID">The userID.</param>
        /// <param name="maxRecords">The max records.</param>
        /// <param name="pageIndex">Index of the page.</param>
        /// <param name="pageSize">Size of the page.</param>
        /// <returns></returns>
        public abstract BlockPagingID GetSendCommentIDsOfUser(int userID, 
            int maxRecords, int pageIndex, int pageSize);

        #endregion 
        
        #endregion


        #region MicroBlogTopic

        /// <summary>
        /// Creates the update topic.
        /// </summary>
        /// <param name="topic">The MicroBlog topic.</param>
        /// <param name="dataProviderAction">The data provider action.</param>
        public abstract void CreateUpdateTopic(MicroBlogTopic topic, DataProviderAction dataProviderAction);

        /// <summary>
        /// Deletes the topic.
        /// </summary>
        /// <param name="topicID">The topic ID.</param>
        public abstract void DeleteTopic(int topicID);

        /// <summary>
        /// Creates the favorite.
        /// </summary>
        /// <param name="userID">The userID.</param>
        /// <param name="keyword">The keyword.</param>
        public abstract void CreateTopicFavorite(int userID, string keyword);

        /// <summary>
        /// Deletes the favorite.
        /// </summary>
        /// <param name="userID">The userID.</param>
        /// <param name="keyword">The keyword.</param>
        public abstract void DeleteTopicFavorite(int userID, string keyword);

        /// <summary>
        /// Gets the MicroBlog topic.
        /// </summary>
        /// <param name="topicID">The microBlog topic ID.</param>
        /// <returns>The microBlog topic.</returns>
        public abstract MicroBlogTopic GetMicroBlogTopic(int topicID);

        /// <summary>
        /// Gets the topic list.
        /// </summary>
        /// <param name="userID">The user ID.</param>
        /// <returns></returns>
        public abstract IList<string> GetTopicesFavorites(int userID);

        /// <summary>
        /// Gets the topic recommend IDs sort by.
        /// </summary>
        /// <param name="sortBy">The sort by.</param>
        /// <param name="maxRecords">The max records.</param>
        /// <param name="pageIndex">Index of the page.</param>
        /// <param name="pageSize">Size of the page.</param>
        /// <returns></returns>
        public abstract BlockPagingID GetTopicIDsSortBy(TopicSortBy sortBy,
            int maxRecords, int pageIndex, int pageSize);

        /// <summary>
        /// Gets the topiceIDs for admin.
        /// </summary>
        /// <param name="bodyKeyword">The body.</param>
        /// <param name="isFeatured">The is featured.</param>
        /// <param name="maxRecords">The max records.</param>
        /// <param name="pageSize">Size of the page.</param>
        /// <param name="pageIndex">Index of the page.</param>
        /// <returns></returns>
        public abstract BlockPagingID GetTopiceIDsForAdmin(string bodyKeyword, bool? isFeatured,
            int maxRecords, int pageSize, int pageIndex);

        /// <summary>
        /// Gets the topic with topicID dict.
        /// </summary>
        /// <returns></returns>
        public abstract Dictionary<string, int> GetTopicWithTopicIDDict();

        #endregion


        #region MicroBlogScreen

        /// <summary>
        /// Creates the update screen.
        /// </summary>
        /// <param name="screen">The screen.</param>
        /// <param name="dataProviderAction">The data provider action.</param>
        public abstract void CreateUpdateScreen(MicroBlogScreen screen, DataProviderAction dataProviderAction);

        /// <summary>
        /// Deletes the screen.
        /// </summary>
        /// <param name="screenID">The screen ID.</param>
        public abstract void DeleteScreen(int screenID);

        /// <summary>
        /// Creates the favorite.
        /// </summary>
        /// <param name="screenID">The screen ID.</param>
        /// <param name="serialNumber">The serial number.</param>
        /// <param name="threadID">The thread ID.</param>
        public abstract void CreateFavoriteOfScreen(int screenID, int serialNumber, int threadID);

        /// <summary>
        /// Deletes the favorite.
        /// </summary>
        /// <param name="screenID">The screen ID.</param>
        /// <param name="threadID">The thread ID.</param>
        public abstract void DeleteFavoriteOfScreen(int screenID, int threadID);

        /// <summary>
        /// Updates the auditing statuses of screen.
        /// </summary>
        /// <param name="screenIDs">The screen IDs.</param>
        /// <param name="auditingStatus">The auditing status.</param>
        public abstract void UpdateScreenAuditingStatuses(List<int> screenIDs, AuditingStatuses auditingStatus);

        /// <summary>
        /// Creates the MicroBlogs of screen with selected threadIDs.
        /// </summary>
        /// <param name="threadIDs">The thraed IDs.</param>
        /// <param name="screenID">The screen ID.</param>
        /// <returns>The screenItem list.</returns>
        public abstract List<ScreenItem> CreateMicroBlogsOfScreen(List<int> threadIDs, int screenID);

        /// <summary>
        /// Inserts the microblogs of screen.
        /// </summary>
        /// <param name="threadID">The thread ID.</param>
        /// <param name="toptreadID">The toptread ID.</param>
        /// <param name="screenID">The screen ID.</param>
        /// <returns></returns>
        public abstract int InsertMicroBlogsOfScreen(int threadID, int toptreadID, int screenID);

        /// <summary>
        /// Deletes the MicroBlogs of screen.
        /// </summary>
        /// <param name="itemIDs">The item IDs.</param>
        /// <param name="screenID">The screen ID.</param>
        public abstract void DeleteMicroBlogsOfScreen(List<int> itemIDs, int screenID);

        /// <summary>
        /// Updates the auditing statuses of ScreenItems.
        /// </summary>
        /// <param name="threadIDs">The thread IDs.</param>
        /// <param name="screenID">The screen ID.</param>
        /// <param name="auditingStatus">The auditing status.</param>
        /// <returns></returns>
        public abstract Dictionary<int, int> UpdateThreadsAuditingStatusesOfScreen(List<int> threadIDs,int screenID, AuditingStatuses auditingStatus);

        /// <summary>
        /// Gets the MicroBlog screen.
        /// </summary>
        /// <param name="screenID">The screen ID.</param>
        /// <returns></returns>
        public abstract MicroBlogScreen GetScreen(int screenID);

        /// <summary>
        /// Gets the screenIDs.
        /// </summary>
        /// <param name="userID">The user ID.</param>
        /// <param name="maxRecords">The max records.</param>
        /// <param name="pageSize">Size of the page.</param>
        /// <param name="pageIndex">Index of the page.</param>
        /// <returns></returns>
        public abstract BlockPagingID GetScreenIDs(int userID, int maxRecords, int pageSize, int pageIndex);

        /// <summary>
        /// Gets the screen iDs for admin.
        /// </summary>
        /// <param name="keyword">The keyword.</param>
        /// <param name="userID">The user ID.</param>
        /// <param name="auditingStatusForDisplay">The auditing status for display.</param>
        /// <param name="maxRecords">The max records.</param>
        /// <param name="pageSize">Size of the page.</param>
        /// <param name="pageIndex">Index of the page.</param>
        /// <returns></returns>
        public abstract BlockPagingID GetScreenIDsForAdmin(
            string keyword, int? userID, AuditingStatusesForDisplay? auditingStatusForDisplay,
            int maxRecords, int pageSize, int pageIndex);

        /// <summary>
        /// Gets the threadIDs of screen.
        /// </summary>
        /// <param name="screenID">The screen ID.</param>
        /// <param name="readFromWriteDB">if set to <c>true</c> [read from write DB].</param>
        /// <param name="maxRecords">The max records.</param>
        /// <param name="pageSize">Size of the page.</param>
        /// <param name="pageIndex">Index of the page.</param>
        /// <returns></returns>
        public abstract BlockPagingID GetThreadIDsOfScreen(int screenID, bool readFromWriteDB,
            int maxRecords, int pageSize, int pageIndex);

        /// <summary>
        /// Gets the thread IDs of screen favorite.
        /// </summary>
        /// <param name="screenID">The screen ID.</param>
        /// <param name="serialNumber">The serial number.</param>
        /// <param name="maxRecords">The max records.</param>
        /// <param name="pageSize">Size of the page.</param>
        /// <param name="pageIndex">Index of the page.</param>
        /// <returns></returns>
        public abstract BlockPagingID GetThreadIDsOfScreenFavorite(
            int screenID, int serialNumber,
            int maxRecords, int pageSize, int pageIndex);

        /// <summary>
        /// Gets all thread IDs of screen.
        /// </summary>
        /// <param name="screenID">The screen ID.</param>
        /// <returns></returns>
        public abstract List<ScreenItem> GetAllThreadIDsOfScreen(int screenID);

        #endregion


        #region MicroBlogFollow Methods
        /// <summary>
        /// Creates the follow.
        /// </summary>
        /// <param name="follow">The follow.</param>
        public abstract void CreateFollow(MicroBlogFollow follow);

        /// <summary>
        /// Deletes the follow.
        /// </summary>
        /// <param name="followID">The follow ID.</param>
        public abstract void DeleteFollow(int followID);

        /// <summary>
        /// Gets the follow.
        /// </summary>
        /// <param name="followID">The follow ID.</param>
        /// <returns></returns>
        public abstract MicroBlogFollow GetFollow(int followID);

        /// <summary>
        /// Gets the follow userIDs.
        /// </summary>
        /// <param name="userID">The user ID.</param>
        /// <param name="categoryID">The category ID.</param>
        /// <param name="maxRecords">The max records.</param>
        /// <param name="pageSize">Size of the page.</param>
        /// <param name="pageIndex">Index of the page.</param>
        /// <returns></returns>
        public abstract BlockPagingID GetFollowUserIDs(int userID, int? categoryID, int maxRecords, int pageSize, int pageIndex);

        /// <summary>
        /// Gets the followerIDs.
        /// </summary>
        /// <param name="itemID">The item ID.</param>
        /// <param name="maxRecords">The max records.</param>
        /// <param name="pageSize">Size of the page.</param>
        /// <param name="pageIndex">Index of the page.</param>
        /// <returns></returns>
        public abstract BlockPagingID GetFollowerIDs(int itemID, int maxRecords, int pageSize, int pageIndex);

        /// <summary>
        /// Gets the itemIDs with identities of user ID.
        /// </summary>
        /// <param name="userID">The userID.</param>
        /// <returns></returns>
        public abstract Dictionary<int, int> GetItemIDsWithIdentityOfUserID(int userID);

        #endregion


        #region Utility methods

        /// <summary>
        /// Gets the MicroBlog follow collection of the specified user.
        /// </summary>
        /// <param name="userID">The user ID.</param>
        /// <param name="readFromWriteDB">if set to <c>true</c> [read from write DB].</param>
        /// <returns></returns>
        public abstract List<MicroBlogSimpleFollow> GetSimpleFollows(int userID, bool readFromWriteDB);
        
        /// <summary>
        /// Deletes the MicroBlogs of the specified user.
        /// </summary>
        public abstract void DeleteUser(int userID);

        /// <summary>
        /// Saves the screen play counter queue.
        /// </summary>
        /// <param name="playCounts">The play counts.</param>
        public abstract void SaveScreenPlayCounterQueue(Dictionary<int, int> playCounts);

        /// <summary>
        /// Gets the manageable counts.
        /// </summary>
        /// <returns>The manageable counts in Key-Value pair.</returns>
        public abstract Dictionary<MicroBlogManageableCounts, int> GetManageableCounts();

        #endregion


        #region Populte

        /// <summary>
        /// Populates a <see cref="MicroBlogUserData"/> object from a DataReader.
        /// </summary>
        /// <param name="dr">The DataReader.</param>
        /// <returns>The <see cref="MicroBlogUserData"/></returns>
        public static MicroBlogUserData PopulateMicroBlogUserDataFromIDataReader(IDataReader dr)
        {
            // The columns with DBNull checks may be NULL. All the others must hold a value, or the
            // Convert calls throw.
            MicroBlogUserData userData = new MicroBlogUserData();

            userData.UserID = Convert.ToInt32(dr["UserID"]);

            // Only the three most-recent-thread columns may be NULL. For these, the property keeps
            // whatever value the MicroBlogUserData constructor gave it.
            if (dr["MostRecentThreadDate"] != DBNull.Value)
                userData.MostRecentThreadDate = Convert.ToDateTime(dr["MostRecentThreadDate"]);

            if (dr["MostRecentThreadBody"] != DBNull.Value)
                userData.MostRecentThreadBody = Convert.ToString(dr["MostRecentThreadBody"]);

            if (dr["MostRecentThreadID"] != DBNull.Value)
                userData.MostRecentThreadID = Convert.ToInt32(dr["MostRecentThreadID"]);

            // The count columns are converted without a DBNull check, so a NULL count makes
            // Convert.ToInt32 throw InvalidCastException. The query must return these columns as
            // non-NULL values, for example zero.
            userData.ThreadCount = Convert.ToInt32(dr["ThreadCount"]);
            userData.CommentCount = Convert.ToInt32(dr["CommentCount"]);
            userData.FollowCount = Convert.ToInt32(dr["FollowCount"]);
            userData.StageFollowerCount = Convert.ToInt32(dr["StageFollowerCount"]);
            userData.FollowerCount = Convert.ToInt32(dr["FollowerCount"]);

            // ToString on DBNull.Value gives an empty string, so Theme and ThemeAppearance are
            // never null even when the columns are NULL.
            userData.Theme = dr["Theme"].ToString();
            userData.ThemeAppearance = dr["ThemeAppearance"].ToString();

            return userData;
        }

        /// <summary>
        /// Populates a <see cref="MicroBlogThread"/> object from a DataReader.
        /// </summary>
        /// <param name="dr">The DataReader.</param>
        /// <returns>The <see cref="MicroBlogThread"/></returns>
        public static MicroBlogThread PopulateMicroBlogThreadFromIDataReader(IDataReader dr)
        {
            // UserID is filled from the OwnerUserID column, not from a column of its own, so a
            // thread read here always has UserID equal to OwnerUserID. No field has a DBNull
            // check. Convert.ToInt32, ToBoolean and ToDateTime throw InvalidCastException on
            // DBNull, so every numeric, flag and date column must be non-NULL. The enum casts
            // accept any integer without range checking.
            return new MicroBlogThread()
            {
                ThreadID = Convert.ToInt32(dr["ThreadID"]),
                OwnerUserID = Convert.ToInt32(dr["OwnerUserID"]),
                OriginalThreadID = Convert.ToInt32(dr["OriginalThreadID"]),
                ForwardedThreadID = Convert.ToInt32(dr["ForwardedThreadID"]),
                UserID = Convert.ToInt32(dr["OwnerUserID"]),
                Author = Convert.ToString(dr["Author"]),
                Body = Convert.ToString(dr["Body"]),
                AuditingStatus = (AuditingStatuses)Convert.ToInt32(dr["AuditingStatus"]),
                ReplyCount= Convert.ToInt32(dr["ReplyCount"]),
                PostMode = (PostModes)Convert.ToInt32(dr["PostMode"]),
                PostSource = Convert.ToString(dr["PostSource"]),
                HasPhoto = Convert.ToBoolean(dr["HasPhoto"]),
                HasVideo = Convert.ToBoolean(dr["HasVideo"]),
                HasMusic = Convert.ToBoolean(dr["HasMusic"]),
                DateCreated = Convert.ToDateTime(dr["DateCreated"]),
                ForwardedCount = Convert.ToInt32(dr["ForwardedCount"]),
            };
        }

        /// <summary>
        /// Populates a <see cref="MicroBlogComment"/> object from a DataReader.
        /// </summary>
        /// <param name="dr">The DataReader.</param>
        /// <returns>The <see cref="MicroBlogComment"/></returns>
        public static MicroBlogComment PopulateMicroBlogCommentFromIDataReader(IDataReader dr)
        {
            // Unlike a thread, a comment reads UserID and OwnerUserID from separate columns, so
            // the two can differ. Every numeric and date column must be non-NULL, because the
            // Convert calls throw on DBNull.
            return new MicroBlogComment()
            {
                CommentID = Convert.ToInt32(dr["CommentID"]),
                ThreadID = Convert.ToInt32(dr["ThreadID"]),
                ParentID = Convert.ToInt32(dr["ParentID"]),
                OwnerUserID = Convert.ToInt32(dr["OwnerUserID"]),
                UserID = Convert.ToInt32(dr["UserID"]),
                Author = Convert.ToString(dr["Author"]),
                Body = Convert.ToString(dr["Body"]),
                AuditingStatus = (AuditingStatuses)Convert.ToInt32(dr["AuditingStatus"]),
                PostMode = (PostModes)Convert.ToInt32(dr["PostMode"]),
                PostSource = Convert.ToString(dr["PostSource"]),
                DateCreated = Convert.ToDateTime(dr["DateCreated"]),
            };
        }

        /// <summary>
        /// Populates the MicroBlog topic from I data reader.
        /// </summary>
        /// <param name="dr">The dr.</param>
        /// <returns></returns>
        public static MicroBlogTopic PopulateMicroBlogTopicFromIDataReader(IDataReader dr)
        {
            // This defaults to the full, featured population. The reader must therefore also
            // expose the FileName, UserNames and Description columns, not just the base topic
            // columns.
            return PopulateMicroBlogTopicFromIDataReader(dr, false);
        }

        /// <summary>
        /// Populates the MicroBlog topic from I data reader.
        /// </summary>
        /// <param name="dr">The dr.</param>
        /// <param name="isSimpleTopic">if set to <c>true</c> [is simple topic].</param>
        /// <returns></returns>
        public static MicroBlogTopic PopulateMicroBlogTopicFromIDataReader(IDataReader dr, bool isSimpleTopic)
        {
            // A MicroBlogFeaturedTopic is created even when only the simple part is wanted. That
            // is what lets the "as" cast below always succeed, and it means callers always receive
            // a MicroBlogFeaturedTopic. For a simple topic, its featured fields are simply left
            // unset.
            MicroBlogTopic topic = new MicroBlogFeaturedTopic();

            PopulateMicroBlogTopicPartFromIDataReader(dr, topic);

            // Returning here means a simple-topic reader does not need the FileName, UserNames or
            // Description columns. Only the columns read by
            // PopulateMicroBlogTopicPartFromIDataReader are required.
            if (isSimpleTopic) return topic;

            // This cast cannot yield null, because topic was constructed as a
            // MicroBlogFeaturedTopic a few lines above.
            MicroBlogFeaturedTopic featuredTopic = topic as MicroBlogFeaturedTopic;

            return PopulateMicroBlogFeaturedTopicPartFromIDataReader(dr, featuredTopic);
        }

        /// <summary>
        /// Populates the MicroBlog topic part from I data reader.
        /// </summary>
        /// <param name="dr">The dr.</param>
        /// <param name="topic">The topic.</param>
        /// <returns></returns>
        public static MicroBlogTopic PopulateMicroBlogTopicPartFromIDataReader(IDataReader dr, MicroBlogTopic topic)
        {
            // These base fields are shared by simple and featured topics. UserID, TopicID, the two
            // counts, DateCreated and isFeatured must be non-NULL, while Body and Title tolerate
            // NULL via ToString.
            topic.UserID = Convert.ToInt32(dr["UserID"]);
            topic.TopicID = Convert.ToInt32(dr["TopicID"]);
            topic.DateCreated = Convert.ToDateTime(dr["DateCreated"]);
            topic.Body = dr["Body"].ToString();
            topic.ItemCount = Convert.ToInt32(dr["ItemCount"]);
            topic.StageItemCount = Convert.ToInt32(dr["StageItemCount"]);
            // The reader column is asked for as "isFeatured" with a lowercase i, unlike the other
            // column names. Matching depends on how the reader resolves column names.
            topic.IsFeatured = Convert.ToBoolean(dr["isFeatured"]);
            topic.Title = dr["Title"].ToString();

            return topic;
        }

        /// <summary>
        /// Populates the MicroBlog featured topic part from I data reader.
        /// </summary>
        /// <param name="dr">The dr.</param>
        /// <param name="featuredTopic">The featured topic.</param>
        /// <returns></returns>
        public static MicroBlogTopic PopulateMicroBlogFeaturedTopicPartFromIDataReader(IDataReader dr, MicroBlogFeaturedTopic featuredTopic)
        {
            // These three go through ToString, so NULL columns become empty strings rather than
            // null or an exception. A featured-topic row may therefore leave them NULL.
            featuredTopic.FileName = (dr["FileName"]).ToString();

            featuredTopic.UserNames = (dr["UserNames"]).ToString();

            featuredTopic.Description = (dr["Description"]).ToString();

            return featuredTopic;
        }


        /// <summary>
        /// Populates a MicroBlog <see cref="MicroBlogScreen"/> object from a DataReader.
        /// </summary>
        /// <param name="dr">The DataReader.</param>
        /// <returns>The <see cref="MicroBlogScreen"/></returns>
        public static MicroBlogScreen PopulateMicroBlogScreenFromIDataReader(IDataReader dr)
        {
            // StartDate and EndDate are converted without a DBNull check, even when IsDeadline is
            // false. Both columns must therefore always hold a date. ScreenName and Keyword go
            // through ToString, so a NULL there becomes an empty string rather than an exception.
            return new MicroBlogScreen()
            {
                ScreenID = Convert.ToInt32(dr["ScreenID"]),
                ScreenName = dr["ScreenName"].ToString(),
                UserID = Convert.ToInt32(dr["UserID"]),
                IsFilter = Convert.ToBoolean(dr["IsFilter"]),
                IsDeadline = Convert.ToBoolean(dr["IsDeadline"]),
                StartDate = Convert.ToDateTime(dr["StartDate"]),
                EndDate = Convert.ToDateTime(dr["EndDate"]),
                DateCreated = Convert.ToDateTime(dr["DateCreated"]),
                AuditingStatus = (AuditingStatuses)Convert.ToInt32(dr["AuditingStatus"]),
                Keyword = dr["Keyword"].ToString()
            };
        }

        /// <summary>
        /// Populates a <see cref="MicroBlogFollow"/> object from a DataReader.
        /// </summary>
        /// <param name="dr">The DataReader.</param>
        /// <returns>The <see cref="MicroBlogFollow"/></returns>
        public static MicroBlogFollow PopulateMicroBlogFollowFromIDataReader(IDataReader dr)
        {
            // All four columns are converted without DBNull checks, so a follow row must carry
            // FollowID, UserID, ItemID and DateCreated.
            return new MicroBlogFollow()
            {
                FollowID = Convert.ToInt32(dr["FollowID"]),
                UserID = Convert.ToInt32(dr["UserID"]),
                ItemID = Convert.ToInt32(dr["ItemID"]),
                DateCreated = Convert.ToDateTime(dr["DateCreated"])
            };
        }

        /// <summary>
        /// Populates a simple MicroBlogFollow object from a DataReader.
        /// </summary>
        /// <param name="dr">The DataReader.</param>
        /// <returns>The <see cref="MicroBlogSimpleFollow"/></returns>
        protected static MicroBlogSimpleFollow PopulateMicroBlogSimpleFollowFromIDataReader(IDataReader dr)
        {
            // The NickName property is read from the column spelled "Nickname". The names come
            // through Convert.ToString, so DBNull there does not throw.
            return new MicroBlogSimpleFollow
            {
                FollowID = Convert.ToInt32(dr["FollowID"]),
                UserID = Convert.ToInt32(dr["UserID"]),
                ItemID = Convert.ToInt32(dr["ItemID"]),
                UserName = Convert.ToString(dr["UserName"]),
                CommonName = Convert.ToString(dr["CommonName"]),
                NickName = Convert.ToString(dr["Nickname"])
            };
        }
        #endregion

        #region Methods

        /// <summary>
        /// Instances the MicroBlog Data Provider
        /// </summary>
        /// <returns></returns>
        public static MicroBlogDataProvider Instance()
        {
            // This only hands back the instance built in the static constructor and never creates
            // one lazily. Callers get null when the configured provider did not cast to
            // MicroBlogDataProvider.
            return _defaultInstance;
        }

        /// <summary>
        /// This is called only from the static constructor. Calling it again would replace the
        /// shared instance that Instance() returns.
        /// </summary>
        private static void CreateDefaultProvider()
        {
            // The provider is chosen from configuration at type load, so it is fixed for the
            // lifetime of the application domain. A configuration change is not picked up until
            // the domain restarts.
            PRIBENIXConfig microBlogConfig = PRIBENIXConfig.Instance();

            // The entry is looked up by MicroBlogDataProviderName. The configuration must carry an
            // entry under exactly that key for a provider to be built.
            Provider provider =
                  microBlogConfig.Providers[MicroBlogDataProviderName];

            // The "as" cast yields null instead of throwing when the configured type is not a
            // MicroBlogDataProvider. In that case the static constructor still completes and
            // _defaultInstance stays null.
            _defaultInstance =
                    DataProviders.CreateInstance(provider)
                        as MicroBlogDataProvider;
        }
        #endregion
    }
}

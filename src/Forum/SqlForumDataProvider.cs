/*
 * Implements ForumDataProvider for SQL Server by calling stored procedures whose names are
 * prefixed with databaseOwner, each call on a connection of its own. A small set of helpers
 * carries every method: ExecuteNonQuery for writes, ReadList and ReadOne for mapped rows, ReadIDs
 * and ReadInt for integer columns, and ReadPagingIDs. ReadPagingIDs reads the whole ID list a
 * procedure returns, cuts one page from it in memory and keeps the full count. Parameter builders
 * turn null into SQL NULL and turn ID lists into comma-separated text. Create operations get new
 * IDs back through output parameters and write them onto the object passed in.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using DalroNia.Application;
using DalroNia.Common;
using DalroNia.Configuration;

namespace DalroNia.Forum
{
    /// <summary>
    /// 论坛的 SQL Server 数据提供者（pribenix_Forum* 存储过程）。
    /// 取ID列表的存储过程按顺序返回至多 MaxRecords 个ID（0 为不限），分页在此完成（pageIndex 从1开始）
    /// </summary>
    public class SqlForumDataProvider : ForumDataProvider
    {
        private readonly string databaseOwner = "dbo";
        private readonly string connectionString = null;

        public SqlForumDataProvider(string databaseOwner, string connectionString)
        {
            this.databaseOwner = databaseOwner;
            this.connectionString = connectionString;
        }

        #region Helpers

        private SqlCommand CreateCommand(SqlConnection connection, string procedureName, SqlParameter[] parameters)
        {
            // Builds names such as dbo.pribenix_ForumPost_Get; a SqlParameter can belong to only
            // one command's collection, so each call must build fresh parameters.
            SqlCommand command = new SqlCommand(databaseOwner + "." + procedureName, connection);
            command.CommandType = CommandType.StoredProcedure;
            command.Parameters.AddRange(parameters);
            return command;
        }

        /// <summary>
        /// Opens, runs and disposes a connection per call; output parameters can be read after it
        /// returns.
        /// </summary>
        private void ExecuteNonQuery(string procedureName, params SqlParameter[] parameters)
        {
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                SqlCommand command = CreateCommand(connection, procedureName, parameters);
                connection.Open();
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Maps each row with populate while the reader is open, so populate must copy values out;
        /// no rows gives an empty list.
        /// </summary>
        private List<T> ReadList<T>(string procedureName, Func<IDataReader, T> populate, params SqlParameter[] parameters)
        {
            List<T> list = new List<T>();
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                SqlCommand command = CreateCommand(connection, procedureName, parameters);
                connection.Open();
                using (SqlDataReader dr = command.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    while (dr.Read())
                        list.Add(populate(dr));
                }
            }
            return list;
        }

        /// <summary>
        /// Reads every row and keeps the first; returns null when there is none.
        /// </summary>
        private T ReadOne<T>(string procedureName, Func<IDataReader, T> populate, params SqlParameter[] parameters) where T : class
        {
            return ReadList(procedureName, populate, parameters).FirstOrDefault();
        }

        private List<int> ReadIDs(string procedureName, params SqlParameter[] parameters)
        {
            return ReadList(procedureName, dr => Convert.ToInt32(dr[0]), parameters);
        }

        /// <summary>
        /// Returns the first value, or 0 when there is no row, so callers cannot tell a missing row
        /// from a stored 0.
        /// </summary>
        private int ReadInt(string procedureName, params SqlParameter[] parameters)
        {
            List<int> ids = ReadIDs(procedureName, parameters);
            return ids.Count > 0 ? ids[0] : 0;
        }

        /// <summary>
        /// Reads all IDs, then takes one page. With 45 IDs and pageSize 20, pageIndex 3 gives skip
        /// 40 and the last 5 IDs, pageIndex 4 gives skip 60 and an empty page, and both report a
        /// total of 45.
        /// </summary>
        private BlockPagingID ReadPagingIDs(string procedureName, int pageSize, int pageIndex, params SqlParameter[] parameters)
        {
            List<int> ids = ReadIDs(procedureName, parameters);
            // Page indexes below 1 are treated as the first page.
            if (pageIndex < 1)
                pageIndex = 1;
            // Multiplied as long so pageSize times the page offset cannot overflow; the cast back
            // to int happens only when skip is below the list count.
            long skip = (long)pageSize * (pageIndex - 1);
            List<int> page = skip >= ids.Count ? new List<int>() : ids.Skip((int)skip).Take(pageSize).ToList();
            return new BlockPagingID(page, ids.Count);
        }

        private static SqlParameter Int(string name, int? value)
        {
            // A null value is sent as DBNull, so the procedure receives SQL NULL.
            return new SqlParameter(name, SqlDbType.Int) { Value = value.HasValue ? (object)value.Value : DBNull.Value };
        }

        private static SqlParameter Bit(string name, bool? value)
        {
            return new SqlParameter(name, SqlDbType.Bit) { Value = value.HasValue ? (object)value.Value : DBNull.Value };
        }

        private static SqlParameter Text(string name, string value)
        {
            // No size is set, so the length comes from the value; null becomes SQL NULL, though
            // most callers pass an empty string instead.
            return new SqlParameter(name, SqlDbType.NVarChar) { Value = value == null ? (object)DBNull.Value : value };
        }

        private static SqlParameter NText(string name, string value)
        {
            return new SqlParameter(name, SqlDbType.NText) { Value = value == null ? (object)DBNull.Value : value };
        }

        private static SqlParameter Status(AuditingStatusesForDisplay? auditingStatusForDisplay)
        {
            // Always named @AuditingStatus; the enum is sent as its int value, or as SQL NULL when
            // none is given.
            return Int("@AuditingStatus", auditingStatusForDisplay.HasValue ? (int?)(int)auditingStatusForDisplay.Value : null);
        }

        private static SqlParameter Output(string name)
        {
            // Used on create calls; its Value is read after ExecuteNonQuery returns and cast to
            // int.
            return new SqlParameter(name, SqlDbType.Int) { Direction = ParameterDirection.Output };
        }

        private static string JoinIDs(IEnumerable<int> ids)
        {
            // For example, [3, 7, 12] becomes "3,7,12"; null or an empty list becomes an empty
            // string.
            return ids == null ? string.Empty : string.Join(",", ids.Select(n => n.ToString()).ToArray());
        }

        #endregion

        #region Forum Sections

        public override ForumSection CreateUpdateSection(ForumSection section, DataProviderAction action)
        {
            // The section's serialized extra properties travel as @PropertyNames and
            // @PropertyValues.
            SerializerData data = section.GetSerializerData();
            // On create the ID is an output parameter filled by the procedure; on any other action
            // the existing SectionID is sent.
            SqlParameter sectionID = action == DataProviderAction.Create ? Output("@SectionID") : Int("@SectionID", section.SectionID);
            ExecuteNonQuery(action == DataProviderAction.Create ? "pribenix_ForumSection_Create" : "pribenix_ForumSection_Update",
                sectionID, Int("@ParentID", section.ParentID), Int("@GroupID", section.GroupID), Text("@ParentIDList", section.ParentIDList ?? string.Empty),
                Int("@Depth", section.Depth), Text("@SectionName", section.SectionName), Text("@Description", section.Description ?? string.Empty),
                Int("@ForumType", (int)section.ForumType), Int("@DisplayOrder", section.DisplayOrder), Bit("@IsActive", section.IsActive),
                Bit("@EnaleSearch", section.EnaleSearch), Int("@ThreadCategoryStatus", (int)section.ThreadCategoryStatus), Text("@LogoUrl", section.LogoUrl ?? string.Empty),
                Bit("@EnableAnonymousPosting", section.EnableAnonymousPosting), Bit("@InheriteModerator", section.InheriteModerator), Bit("@EnableRSS", section.EnableRSS),
                Int("@ClubID", section.ClubID), Int("@ClubPresentAreaID", PresentAreaIDs.Instance().ClubDomain()),
                NText("@PropertyNames", data.Keys), NText("@PropertyValues", data.Values));
            // Written back before the group check below, which needs a positive SectionID.
            if (action == DataProviderAction.Create)
                section.SectionID = (int)sectionID.Value;
            // A section saved without a group gets the group the database holds for its SectionID;
            // if ReadInt finds no row, GroupID stays 0.
            if (section.GroupID <= 0 && section.SectionID > 0)
                section.GroupID = GetGroupIDBySectionID(section.SectionID);
            return section;
        }

        public override void DeleteSection(int sectionID)
        {
            ExecuteNonQuery("pribenix_ForumSection_Delete", Int("@SectionID", sectionID));
        }

        public override void MergeSection(int fromSectionID, int toSectionID)
        {
            ExecuteNonQuery("pribenix_ForumSection_Merge", Int("@FromSectionID", fromSectionID), Int("@ToSectionID", toSectionID));
        }

        public override void MoveSection(int fromSectionID, int toSectionID)
        {
            ExecuteNonQuery("pribenix_ForumSection_Move", Int("@FromSectionID", fromSectionID), Int("@ToSectionID", toSectionID));
        }

        public override int GetGroupIDBySectionID(int sectionID)
        {
            return ReadInt("pribenix_ForumSection_GetGroupID", Int("@SectionID", sectionID));
        }

        public override List<ForumSection> GetSectionsOfGroup(int groupID, out int maxDepth, bool isReadFromWriteDB)
        {
            List<ForumSection> sections = new List<ForumSection>();
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                // The procedure returns two result sets, sections first and then moderator rows.
                SqlCommand command = CreateCommand(connection, "pribenix_ForumSections_GetOfGroup", new SqlParameter[] { Int("@GroupID", groupID) });
                connection.Open();
                using (SqlDataReader dr = command.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    while (dr.Read())
                        sections.Add(PopulateForumSectionFromIDataReader(dr));
                    // The moderator set is optional; without it the sections come back with no
                    // moderator names.
                    if (dr.NextResult())
                    {
                        while (dr.Read())
                        {
                            ForumModerator moderator = PopulateForumModeratorFromIDataReader(dr);
                            // Each moderator name goes to the section with the same SectionID;
                            // rows for sections not in the first set are dropped.
                            ForumSection section = sections.Find(n => n.SectionID == moderator.SectionID);
                            if (section != null)
                                section.ImmediateModeratorUserNames.Add(moderator.UserName);
                        }
                    }
                }
            }
            // The largest Depth among the sections, or 0 when the group has none.
            maxDepth = sections.Count > 0 ? sections.Max(n => n.Depth) : 0;
            return sections;
        }

        #endregion

        #region Threads

        public override ForumThread CreateUpadateThread(ForumThread thread, DataProviderAction action)
        {
            // Delete sends only the thread ID and returns the passed object unchanged.
            if (action == DataProviderAction.Delete)
            {
                ExecuteNonQuery("pribenix_ForumThread_Delete", Int("@ThreadID", thread.ThreadID));
                return thread;
            }

            SerializerData data = thread.GetSerializerData();
            bool isCreate = action == DataProviderAction.Create;
            // On create, both ThreadID and PostID come back as output parameters and are written
            // onto the thread below.
            SqlParameter threadID = isCreate ? Output("@ThreadID") : Int("@ThreadID", thread.ThreadID);
            SqlParameter postID = isCreate ? Output("@PostID") : Int("@PostID", thread.PostID);
            ExecuteNonQuery(isCreate ? "pribenix_ForumThread_Create" : "pribenix_ForumThread_Update",
                threadID, postID, Int("@SectionID", thread.SectionID), Int("@CategoryID", thread.CategoryID), Int("@UserID", thread.UserID),
                Text("@Author", thread.Author ?? string.Empty), Text("@Subject", thread.Subject ?? string.Empty), NText("@Body", thread.Body ?? string.Empty),
                Int("@AuditingStatus", (int)thread.AuditingStatus), Text("@UserHostAddress", thread.UserHostAddress ?? string.Empty),
                Int("@Price", thread.Price), Bit("@IsHidden", thread.IsHidden), Bit("@IsSticky", thread.IsSticky), Bit("@IsEssential", thread.IsEssential),
                Bit("@IsLocked", thread.IsLocked), Int("@ThreadStatus", (int)thread.ThreadStatus), Int("@EmoticonID", thread.EmoticonID),
                Text("@HighlightStyle", thread.HighlightStyle ?? string.Empty), NText("@PropertyNames", data.Keys), NText("@PropertyValues", data.Values));
            if (isCreate)
            {
                thread.ThreadID = (int)threadID.Value;
                thread.PostID = (int)postID.Value;
            }
            // Rereads the saved thread so the result reflects the stored row; if the read finds
            // nothing, the passed object is returned.
            return GetThread(thread.ThreadID) ?? thread;
        }

        public override void MoveThread(int threadID, int moveToSectionID)
        {
            ExecuteNonQuery("pribenix_ForumThread_Move", Int("@ThreadID", threadID), Int("@SectionID", moveToSectionID));
        }

        public override void MergeThreads(List<int> SectionIDs, int toGroupID)
        {
            // The section IDs go as one comma-separated text parameter, such as "4,9".
            ExecuteNonQuery("pribenix_ForumThreads_Merge", Text("@SectionIDs", JoinIDs(SectionIDs)), Int("@GroupID", toGroupID));
        }

        public override void SetEssential(int threadID, bool isEssential)
        {
            ExecuteNonQuery("pribenix_ForumThread_SetEssential", Int("@ThreadID", threadID), Bit("@IsEssential", isEssential));
        }

        public override ForumThread GetThread(int threadID)
        {
            // Returns null when the procedure returns no row.
            return ReadOne("pribenix_ForumThread_Get", PopulateForumThreadFromIDataReader, Int("@ThreadID", threadID));
        }

        public override BlockPagingID GetUserThreadIDs(int ownerUserID, int? groupID, bool isFriend, int? presentAreaID, AuditingStatusesForDisplay? auditingStatusForDisplay, bool readFromWriteDB, int maxRecords, int pageSize, int pageIndex)
        {
            return ReadPagingIDs("pribenix_ForumThreads_GetUserThreadIDs", pageSize, pageIndex, Int("@UserID", ownerUserID), Int("@GroupID", groupID),
                Bit("@IsFriend", isFriend), Int("@PresentAreaID", presentAreaID), Status(auditingStatusForDisplay), Int("@MaxRecords", maxRecords));
        }

        public override BlockPagingID GetThreadIDsSortBy(ForumThreadSortBy sortBy, int? groupID, int presentAreaID, bool? isEssential, int maxRecords, AuditingStatusesForDisplay? auditingStatusForDisplay)
        {
            // Not paged: page size is maxRecords, or int.MaxValue when maxRecords is 0 or less, on
            // page 1, so at most maxRecords IDs are kept.
            return ReadPagingIDs("pribenix_ForumThreads_GetIDsSortBy", maxRecords > 0 ? maxRecords : int.MaxValue, 1, Int("@SortBy", (int)sortBy), Int("@GroupID", groupID),
                Int("@PresentAreaID", presentAreaID), Bit("@IsEssential", isEssential), Int("@MaxRecords", maxRecords), Status(auditingStatusForDisplay));
        }

        public override BlockPagingID GetThreadIDsOfSection(int sectionID, int? categoryID, bool? isSticky, ForumDateScopes? dateScope, ForumThreadSortBy sortBy, bool? isEssential, AuditingStatusesForDisplay? auditingStatusForDisplay, int maxRecords, int pageSize, int pageIndex)
        {
            // Nullable filters become SQL NULL, and dateScope and sortBy are sent as their int
            // values.
            return ReadPagingIDs("pribenix_ForumThreads_GetIDsOfSection", pageSize, pageIndex, Int("@SectionID", sectionID), Int("@CategoryID", categoryID),
                Bit("@IsSticky", isSticky), Int("@DateScope", dateScope.HasValue ? (int?)(int)dateScope.Value : null), Int("@SortBy", (int)sortBy),
                Bit("@IsEssential", isEssential), Status(auditingStatusForDisplay), Int("@MaxRecords", maxRecords));
        }

        public override BlockPagingID GetThreadIDsForManage(string subjectKeyword, int? groupID, int? sectionID, int? SponsorUserID, int? presentAreaIDs, AuditingStatusesForDisplay? auditingStatusesForDisplay, int maxRecords, int pageSize, int pageIndex)
        {
            // A null keyword is sent as an empty string, not as NULL.
            return ReadPagingIDs("pribenix_ForumThreads_GetIDsForManage", pageSize, pageIndex, Text("@SubjectKeyword", subjectKeyword ?? string.Empty), Int("@GroupID", groupID),
                Int("@SectionID", sectionID), Int("@UserID", SponsorUserID), Int("@PresentAreaID", presentAreaIDs), Status(auditingStatusesForDisplay), Int("@MaxRecords", maxRecords));
        }

        public override void SetLock(int threadID, bool isLocked)
        {
            ExecuteNonQuery("pribenix_ForumThread_SetLock", Int("@ThreadID", threadID), Bit("@IsLocked", isLocked));
        }

        public override void SetStamp(int threadID, int stampID)
        {
            ExecuteNonQuery("pribenix_ForumThread_SetStamp", Int("@ThreadID", threadID), Int("@StampID", stampID));
        }

        #endregion

        #region Thread Category

        public override List<ForumThreadCategory> GetForumThreadCategories(int sectionID)
        {
            return ReadList("pribenix_ForumThreadCategories_GetOfSection", PopulateForumThreadCategoryFromIDataReader, Int("@SectionID", sectionID));
        }

        public override ForumThreadCategory GetForumThreadCategory(int categoryID)
        {
            // Returns null when no category row comes back.
            return ReadOne("pribenix_ForumThreadCategory_Get", PopulateForumThreadCategoryFromIDataReader, Int("@CategoryID", categoryID));
        }

        public override void DeleteForumThreadCategory(int categoryID)
        {
            ExecuteNonQuery("pribenix_ForumThreadCategory_Delete", Int("@CategoryID", categoryID));
        }

        public override void CreateUpdateForumThreadCategory(ForumThreadCategory category, DataProviderAction dataProviderAction)
        {
            bool isCreate = dataProviderAction == DataProviderAction.Create;
            SqlParameter categoryID = isCreate ? Output("@CategoryID") : Int("@CategoryID", category.CategoryID);
            // One procedure serves both create and update; only create sends the ID as an output
            // parameter.
            ExecuteNonQuery("pribenix_ForumThreadCategory_CreateUpdate", categoryID, Int("@SectionID", category.SectionID), Text("@CategoryName", category.CategoryName),
                Text("@CategoryDescription", category.CategoryDescription ?? string.Empty), Int("@DisplayOrder", category.DisplayOrder));
            // The new CategoryID is written back only on create.
            if (isCreate)
                category.CategoryID = (int)categoryID.Value;
        }

        #endregion

        #region Posts

        public override ForumPost CreateUpdatePost(ForumPost post, DataProviderAction action)
        {
            SerializerData data = post.GetSerializerData();
            bool isCreate = action == DataProviderAction.Create;
            SqlParameter postID = isCreate ? Output("@PostID") : Int("@PostID", post.PostID);
            ExecuteNonQuery(isCreate ? "pribenix_ForumPost_Create" : "pribenix_ForumPost_Update",
                postID, Int("@ParentID", post.ParentID), Int("@ThreadID", post.ThreadID), Int("@SectionID", post.SectionID), Int("@UserID", post.UserID),
                Text("@Author", post.Author ?? string.Empty), Text("@Subject", post.Subject ?? string.Empty), NText("@Body", post.Body ?? string.Empty),
                Int("@AuditingStatus", (int)post.AuditingStatus), Text("@UserHostAddress", post.UserHostAddress ?? string.Empty),
                Text("@HighlightStyle", post.HighlightStyle ?? string.Empty), Text("@AttachmentFilename", post.AttachmentFilename ?? string.Empty),
                NText("@PropertyNames", data.Keys), NText("@PropertyValues", data.Values));
            // Only a created post is reread; an updated post returns the passed object as it is.
            if (isCreate)
            {
                post.PostID = (int)postID.Value;
                return GetPost(post.PostID) ?? post;
            }
            return post;
        }

        public override void DeletePost(int postID)
        {
            ExecuteNonQuery("pribenix_ForumPost_Delete", Int("@PostID", postID));
        }

        public override void UpdatePostsAuditingStatus(List<int> postIDs, AuditingStatuses auditingStatus)
        {
            // The post IDs go as comma-separated text, so an empty or null list sends an empty
            // string.
            ExecuteNonQuery("pribenix_ForumPosts_UpdateAuditingStatus", Text("@PostIDs", JoinIDs(postIDs)), Int("@AuditingStatus", (int)auditingStatus));
        }

        public override ForumPost GetPost(int postID)
        {
            return ReadOne("pribenix_ForumPost_Get", PopulateForumPostFromIDataReader, Int("@PostID", postID));
        }

        public override BlockPagingID GetPostIDsForManage(string bodyKeyword, int? groupID, int? threadID, int? userID, IList<int> sectionIDs, AuditingStatusesForDisplay? auditingStatusForDisplay, int maxRecords, int pageSize, int pageIndex)
        {
            // sectionIDs travel as comma-separated text, and null gives an empty string.
            return ReadPagingIDs("pribenix_ForumPosts_GetIDsForManage", pageSize, pageIndex, Text("@BodyKeyword", bodyKeyword ?? string.Empty), Int("@GroupID", groupID),
                Int("@ThreadID", threadID), Int("@UserID", userID), Text("@SectionIDs", JoinIDs(sectionIDs)), Status(auditingStatusForDisplay), Int("@MaxRecords", maxRecords));
        }

        public override BlockPagingID GetPostIDsOfThread(int threadID, int? replyUserID, bool isDesc, int maxRecords, int pageSize, int pageIndex)
        {
            // A null replyUserID is sent as SQL NULL; ForumThreads.DeleteThread calls it this way
            // to get every post.
            return ReadPagingIDs("pribenix_ForumPosts_GetIDsOfThread", pageSize, pageIndex, Int("@ThreadID", threadID), Int("@UserID", replyUserID),
                Bit("@IsDesc", isDesc), Int("@MaxRecords", maxRecords));
        }

        public override BlockPagingID GetUserPostIDs(int ownerUserID, bool isFriend, int? presentAreaID, AuditingStatusesForDisplay? auditingStatusForDisplay, bool readFromWriteDB, int maxRecords, int pageSize, int pageIndex)
        {
            return ReadPagingIDs("pribenix_ForumPosts_GetUserPostIDs", pageSize, pageIndex, Int("@UserID", ownerUserID), Bit("@IsFriend", isFriend),
                Int("@PresentAreaID", presentAreaID), Status(auditingStatusForDisplay), Int("@MaxRecords", maxRecords));
        }

        public override IList<int> GetReplyUserIDsOfThread(int threadID)
        {
            // IDs are returned in the procedure's order and are not de-duplicated here.
            return ReadIDs("pribenix_ForumPosts_GetReplyUserIDs", Int("@ThreadID", threadID));
        }

        public override BlockPagingID GetPostIDsOfGroup(int groupID, int maxRecords, int pageSize, int pageIndex)
        {
            return ReadPagingIDs("pribenix_ForumPosts_GetIDsOfGroup", pageSize, pageIndex, Int("@GroupID", groupID), Int("@MaxRecords", maxRecords));
        }

        #endregion

        #region UserDatas

        public override void ChangeExperiencePoints(int userID, int changedPoints)
        {
            ExecuteNonQuery("pribenix_ForumUserData_ChangeExperiencePoints", Int("@UserID", userID), Int("@ChangedPoints", changedPoints));
        }

        public override void UpdateUserData(ForumUserData userData)
        {
            // Only the signature is sent; counts and points are not written by this call.
            ExecuteNonQuery("pribenix_ForumUserData_Update", Int("@UserID", userData.UserID), Text("@Signature", userData.Signature ?? string.Empty));
        }

        public override ForumUserData GetUserData(int userID)
        {
            return ReadOne("pribenix_ForumUserData_Get", PopulateForumUserDataFromIDataReader, Int("@UserID", userID));
        }

        public override BlockPagingID GetUserDataSortBy(ForumUserDataSortBy sortBy, int maxRecords)
        {
            // Like GetThreadIDsSortBy, returns a single page holding at most maxRecords IDs, or
            // all of them when maxRecords is 0 or less.
            return ReadPagingIDs("pribenix_ForumUserDatas_GetSortBy", maxRecords > 0 ? maxRecords : int.MaxValue, 1, Int("@SortBy", (int)sortBy), Int("@MaxRecords", maxRecords));
        }

        #endregion

        #region ForumSectionGroups

        public override ForumSectionGroup GetGroup(int groupID)
        {
            return ReadOne("pribenix_ForumSectionGroup_Get", PopulateForumSectionGroupFromIDataReader, Int("@GroupID", groupID));
        }

        public override void CreateUpdateDeleteGroup(ForumSectionGroup group, DataProviderAction dataProviderAction)
        {
            // The action itself is sent as @Action, so one procedure handles create, update and
            // delete; only create gets an output ID.
            SqlParameter groupID = dataProviderAction == DataProviderAction.Create ? Output("@GroupID") : Int("@GroupID", group.GroupID);
            ExecuteNonQuery("pribenix_ForumSectionGroup_CreateUpdateDelete", Int("@Action", (int)dataProviderAction), groupID, Int("@OwnerID", group.OwnerID),
                Text("@GroupName", group.GroupName ?? string.Empty), Int("@PresentAreaID", group.PresentAreaID), Int("@DisplayOrder", group.DisplayOrder));
            if (dataProviderAction == DataProviderAction.Create)
                group.GroupID = (int)groupID.Value;
        }

        public override int GetGroupIDByOwnerID(int ownerID)
        {
            // Returns 0 when the owner has no group.
            return ReadInt("pribenix_ForumSectionGroup_GetIDByOwnerID", Int("@OwnerID", ownerID));
        }

        public override IList<int> GetSiteGroupIDs()
        {
            // Site groups are those of the channel present area.
            return ReadIDs("pribenix_ForumSectionGroups_GetSiteGroupIDs", Int("@PresentAreaID", PresentAreaIDs.Instance().Channel()));
        }

        #endregion

        #region Counters

        public override void SaveForumThreadCounterQueue(Dictionary<int, int> rssViewCounts, Dictionary<int, int> webViewCounts)
        {
            // Visits every thread found in either dictionary once, and a thread missing from one
            // gets 0 there. For example, rss {5: 2} with web {5: 3, 9: 1} makes two calls: thread
            // 5 with 2 and 3, thread 9 with 0 and 1.
            foreach (int threadID in rssViewCounts.Keys.Union(webViewCounts.Keys))
            {
                int rssViews, webViews;
                rssViewCounts.TryGetValue(threadID, out rssViews);
                webViewCounts.TryGetValue(threadID, out webViews);
                // Each thread's counts go in a separate procedure call on its own connection.
                ExecuteNonQuery("pribenix_ForumThread_IncreaseViewCounts", Int("@ThreadID", threadID), Int("@RssViews", rssViews), Int("@WebViews", webViews));
            }
        }

        #endregion

        #region Ratings

        public override void Rate(Rating rating)
        {
            // rating.ItemID is sent as the thread ID.
            ExecuteNonQuery("pribenix_ForumThreadRating_Create", Int("@ThreadID", rating.ItemID), Int("@UserID", rating.UserID), Text("@Author", rating.Author ?? string.Empty), Int("@Rate", rating.Rate));
        }

        public override List<Rating> GetRatings(int itemID, int topNumber)
        {
            return ReadList("pribenix_ForumThreadRatings_Get", PopulateRatingFromIDataReader, Int("@ThreadID", itemID), Int("@TopNumber", topNumber));
        }

        #endregion

        #region ThreadExchanges

        public override void CreateThreadExchange(ForumThreadExchange exchange)
        {
            ExecuteNonQuery("pribenix_ForumThreadExchange_Create", Int("@ThreadID", exchange.ThreadID), Int("@UserID", exchange.UserID),
                Text("@UserName", exchange.UserName ?? string.Empty), Int("@Price", exchange.Price));
        }

        public override void DeleteThreadExchanges(int threadID)
        {
            ExecuteNonQuery("pribenix_ForumThreadExchanges_Delete", Int("@ThreadID", threadID));
        }

        public override IList<ForumThreadExchange> GetThreadExchanges(int threadID)
        {
            // Columns are read by name; a DBNull UserName becomes an empty string through
            // Convert.ToString, while a DBNull in a numeric or date column throws.
            return ReadList("pribenix_ForumThreadExchanges_Get", dr => new ForumThreadExchange()
            {
                ThreadID = Convert.ToInt32(dr["ThreadID"]),
                UserID = Convert.ToInt32(dr["UserID"]),
                UserName = Convert.ToString(dr["UserName"]),
                Price = Convert.ToInt32(dr["Price"]),
                DateCreated = Convert.ToDateTime(dr["DateCreated"])
            }, Int("@ThreadID", threadID));
        }

        #endregion

        #region DeleteUser&ReplaceUser

        public override void DeleteUser(int userID)
        {
            ExecuteNonQuery("pribenix_Forum_DeleteUser", Int("@UserID", userID));
        }

        public override void DeleteUserAndReassignContent(int userID, string reassignUserName)
        {
            // reassignUserName is sent as given, and null becomes SQL NULL.
            ExecuteNonQuery("pribenix_Forum_DeleteUserAndReassignContent", Int("@UserID", userID), Text("@ReassignUserName", reassignUserName));
        }

        #endregion

        #region autoStatistics

        public override void ExecForumSectionGroupResetStatistics(List<int> list)
        {
            // The group IDs go as comma-separated text.
            ExecuteNonQuery("pribenix_ForumSectionGroups_ResetStatistics", Text("@GroupIDs", JoinIDs(list)));
        }

        public override void ExecForumSectionResetStatistics(List<int> list)
        {
            ExecuteNonQuery("pribenix_ForumSections_ResetStatistics", Text("@SectionIDs", JoinIDs(list)));
        }

        #endregion

        public override Dictionary<ForumManageableCounts, int> GetManageableCounts()
        {
            Dictionary<ForumManageableCounts, int> counts = new Dictionary<ForumManageableCounts, int>();
            // Each row's first column is cast to ForumManageableCounts and the second is its
            // count; a repeated key keeps the later row.
            foreach (KeyValuePair<int, int> pair in ReadList("pribenix_Forum_GetManageableCounts", dr => new KeyValuePair<int, int>(Convert.ToInt32(dr[0]), Convert.ToInt32(dr[1]))))
                counts[(ForumManageableCounts)pair.Key] = pair.Value;
            return counts;
        }
    }
}

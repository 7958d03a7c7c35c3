/*
 * SQL Server implementation of EventDataProvider in which every command is a stored procedure
 * prefixed with the configured database owner. CreateCommand names the procedure, and
 * AddParameters turns alternating name and value arguments into parameters. ExecuteNonQuery,
 * GetOne and GetIDs each open a fresh connection per call; GetIDs returns a page of IDs plus a
 * total. Batch updates send ID lists as one comma-separated string, nullable filters become NULL,
 * and the Populate methods map reader columns to EventThread and EventPhoto objects. EventThreads,
 * EventPhotos and EventPosts reach these methods through EventDataProvider.Instance().
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using DalroNia.Common;

namespace DalroNia.Event
{
    /// <summary>
    /// 活动的SQL数据访问提供程序
    /// </summary>
    public class SqlEventDataProvider : EventDataProvider
    {
        /// <summary>
        /// Joined to every procedure name with a dot, so owner "dbo" and procedure "X_Get" become
        /// "dbo.X_Get". The constructor replaces this default.
        /// </summary>
        private string databaseOwner = "dbo";
        /// <summary>
        /// Each helper opens and disposes its own connection from this string; no connection is
        /// kept between calls.
        /// </summary>
        private string connectionString = null;

        /// <summary>
        /// 构造函数
        /// </summary>
        public SqlEventDataProvider(string databaseOwner, string connectionString)
        {
            this.databaseOwner = databaseOwner;
            this.connectionString = connectionString;
        }

        #region 辅助方法

        private SqlCommand CreateCommand(SqlConnection connection, string procedure)
        {
            // CommandType.StoredProcedure makes the text a procedure name rather than a batch of
            // statements.
            SqlCommand command = new SqlCommand(databaseOwner + "." + procedure, connection);
            command.CommandType = CommandType.StoredProcedure;
            return command;
        }

        private void ExecuteNonQuery(string procedure, params object[] nameValues)
        {
            // The using block disposes the connection even when ExecuteNonQuery throws.
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                // Parameters are added before Open, so an argument error is raised before the
                // connection is used.
                SqlCommand command = CreateCommand(connection, procedure);
                AddParameters(command, nameValues);
                connection.Open();
                command.ExecuteNonQuery();
            }
        }

        private static void AddParameters(SqlCommand command, object[] nameValues)
        {
            // nameValues alternates name, value, name, value, and i steps by two, so { "@EventID",
            // 7 } adds @EventID = 7. A null value is sent as SQL NULL. With an odd count, the last
            // name has no value and indexing past the end throws.
            for (int i = 0; i < nameValues.Length; i += 2)
                command.Parameters.AddWithValue((string)nameValues[i], nameValues[i + 1] ?? DBNull.Value);
        }

        private static object Display(AuditingStatusesForDisplay? auditingStatusForDisplay)
        {
            // A missing filter goes to SQL as NULL, and a present one as its integer value.
            return auditingStatusForDisplay.HasValue ? (object)(int)auditingStatusForDisplay.Value : DBNull.Value;
        }

        /// <summary>
        /// 执行返回单个对象的存储过程
        /// </summary>
        private T GetOne<T>(string procedure, Func<IDataReader, T> populate, params object[] nameValues) where T : class
        {
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                SqlCommand command = CreateCommand(connection, procedure);
                AddParameters(command, nameValues);
                connection.Open();
                // CloseConnection closes the connection when the reader is disposed; the outer
                // using disposes it as well.
                using (IDataReader dr = command.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    // Only the first row is mapped. An empty result falls through to return null,
                    // which EventThreads, EventPhotos and EventPosts treat as not found.
                    if (dr.Read())
                        return populate(dr);
                }
            }
            return null;
        }

        /// <summary>
        /// 执行分页的存储过程：第一个结果集为当前页的ID，第二个为总数
        /// </summary>
        private BlockPagingID GetIDs(string procedure, int maxRecords, params object[] nameValues)
        {
            List<int> ids = new List<int>();
            int totalRecords = 0;
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                SqlCommand command = CreateCommand(connection, procedure);
                AddParameters(command, nameValues);
                connection.Open();
                using (IDataReader dr = command.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    // Each row of the first result set adds its first column as an ID, in the
                    // order the procedure returns them.
                    while (dr.Read())
                        ids.Add(Convert.ToInt32(dr[0]));
                    // If the second result set is missing or empty, totalRecords stays 0 even when
                    // IDs were read.
                    if (dr.NextResult() && dr.Read())
                        totalRecords = Convert.ToInt32(dr[0]);
                }
            }
            // A positive maxRecords caps the total: 3000 matches with maxRecords 1000 report 1000.
            // The search passes -1, so its total is never capped.
            if (maxRecords > 0 && totalRecords > maxRecords)
                totalRecords = maxRecords;
            return new BlockPagingID(ids, totalRecords);
        }

        private static string JoinIDs(List<int> ids)
        {
            // [3, 8, 15] becomes "3,8,15", which is sent as one parameter so a whole batch takes a
            // single call.
            return string.Join(",", ids.ConvertAll(id => id.ToString()).ToArray());
        }

        #endregion

        #region 活动

        public override EventThread GetEvent(int eventID)
        {
            // The first row is mapped by PopulateEventThreadFromIDataReader; an ID with no row
            // gives null.
            return GetOne("pribenix_EventThread_Get", PopulateEventThreadFromIDataReader, "@EventID", eventID);
        }

        public override BlockPagingID GetEventThreadIDsForSearch(EventThreadFullQuery query, int pageSize, int pageIndex)
        {
            // maxRecords -1 leaves the total uncapped. A null Keyword or AreaCode is sent as an
            // empty string, and an unset nullable IsPublic goes as NULL.
            return GetIDs("pribenix_EventThreads_GetForSearch", -1,
                "@Keyword", query.Keyword ?? string.Empty, "@SiteCategoryID", query.SiteCategoryID, "@AreaCode", query.AreaCode ?? string.Empty,
                "@UserID", query.UserID, "@Status", query.Status, "@IsPublic", query.IsPublic,
                "@AuditingStatusForDisplay", Display(query.AuditingStatusForDisplay), "@SortBy", (int)query.SortBy, "@SortOrder", (int)query.SortOrder,
                "@PageSize", pageSize, "@PageIndex", pageIndex);
        }

        public override BlockPagingID GetEventThreadIDsForClub(int clubID, AuditingStatusesForDisplay? auditingStatusForDisplay, EventStatuses? eventStatus, int maxRecords, int pageSize, int pageIndex)
        {
            // eventStatus is boxed as an int or left null, and AddParameters turns null into
            // DBNull. This is the same result Display gives for the auditing filter.
            return GetIDs("pribenix_EventThreads_GetForClub", maxRecords, "@ClubID", clubID, "@AuditingStatusForDisplay", Display(auditingStatusForDisplay),
                "@EventStatus", eventStatus.HasValue ? (object)(int)eventStatus.Value : null, "@PageSize", pageSize, "@PageIndex", pageIndex);
        }

        public override void UpdateEventAuditingStatus(List<int> eventIDs, AuditingStatuses auditingStatus)
        {
            ExecuteNonQuery("pribenix_EventThreads_UpdateAuditingStatus", "@EventIDs", JoinIDs(eventIDs), "@AuditingStatus", (int)auditingStatus);
        }

        public override void DeleteEvent(int eventID)
        {
            ExecuteNonQuery("pribenix_EventThread_Delete", "@EventID", eventID);
        }

        public override void UpdateEventSiteCategories(int fromSiteCategoryID, int toSiteCategoryID)
        {
            ExecuteNonQuery("pribenix_EventThreads_UpdateSiteCategory", "@FromSiteCategoryID", fromSiteCategoryID, "@ToSiteCategoryID", toSiteCategoryID);
        }


        public override Dictionary<EventManageableCounts, int> GetManageableCounts()
        {
            // Keys are added only if the procedure returns a row; with no row, the dictionary
            // comes back empty.
            Dictionary<EventManageableCounts, int> counts = new Dictionary<EventManageableCounts, int>();
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                SqlCommand command = CreateCommand(connection, "pribenix_Event_GetManageableCounts");
                connection.Open();
                using (IDataReader dr = command.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    if (dr.Read())
                    {
                        // Each member of EventManageableCounts needs a column of the same name in
                        // that row. A member with no matching column makes the reader indexer
                        // throw.
                        foreach (EventManageableCounts key in Enum.GetValues(typeof(EventManageableCounts)))
                            counts[key] = Convert.ToInt32(dr[key.ToString()]);
                    }
                }
            }
            return counts;
        }

        #endregion

        #region 成员

        public override EventMember GetEventMember(int userID, int eventID)
        {
            // Maps one membership row inline. No row gives null, which EventMembers reads as not a
            // member.
            return GetOne("pribenix_EventMember_Get", dr => new EventMember
            {
                MemberID = Convert.ToInt32(dr["MemberID"]),
                EventID = Convert.ToInt32(dr["EventID"]),
                UserID = Convert.ToInt32(dr["UserID"]),
                IsApproved = Convert.ToBoolean(dr["IsApproved"]),
                IsManager = Convert.ToBoolean(dr["IsManager"]),
                DateCreated = Convert.ToDateTime(dr["DateCreated"])
            }, "@UserID", userID, "@EventID", eventID);
        }

        #endregion

        #region 照片

        public override void CreateEventPhoto(EventPhoto photo)
        {
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                SqlCommand command = CreateCommand(connection, "pribenix_EventPhoto_Create");
                // Null text fields are sent as empty strings, and the attachment ID is not sent.
                AddParameters(command, new object[] { "@EventID", photo.EventID, "@UserID", photo.UserID, "@Author", photo.Author ?? string.Empty,
                    "@FriendlyFileName", photo.FriendlyFileName ?? string.Empty, "@FileName", photo.FileName ?? string.Empty,
                    "@ContentType", photo.ContentType ?? string.Empty, "@ContentSize", photo.ContentSize, "@Height", photo.Height, "@Width", photo.Width,
                    "@Description", photo.Description ?? string.Empty, "@UserHostAddress", photo.UserHostAddress ?? string.Empty,
                    "@AuditingStatus", (int)photo.AuditingStatus });
                // This output parameter carries the new attachment ID back from the procedure.
                command.Parameters.Add("@AttachmentID", SqlDbType.Int).Direction = ParameterDirection.Output;
                connection.Open();
                command.ExecuteNonQuery();
                // The value is written into the caller's photo object, so after the call the photo
                // carries its ID. Convert.ToInt32 would throw on DBNull, so the procedure has to
                // set it.
                photo.AttachmentID = Convert.ToInt32(command.Parameters["@AttachmentID"].Value);
            }
        }

        public override EventPhoto GetEventPhoto(int attachmentID)
        {
            return GetOne("pribenix_EventPhoto_Get", PopulateEventPhotoFromIDataReader, "@AttachmentID", attachmentID);
        }

        public override BlockPagingID GetEventPhotosForAdmin(int userID, string keywords, AuditingStatusesForDisplay? auditingStatusForDisplay, int maxRecords, int pageSize, int pageIndex)
        {
            return GetIDs("pribenix_EventPhotos_GetForAdmin", maxRecords, "@UserID", userID, "@Keywords", keywords ?? string.Empty,
                "@AuditingStatusForDisplay", Display(auditingStatusForDisplay), "@PageSize", pageSize, "@PageIndex", pageIndex);
        }

        public override void UpdateEventPhotoAuditingStatus(List<int> attachmentIDs, AuditingStatuses auditingStatus)
        {
            ExecuteNonQuery("pribenix_EventPhotos_UpdateAuditingStatus", "@AttachmentIDs", JoinIDs(attachmentIDs), "@AuditingStatus", (int)auditingStatus);
        }

        public override void DeleteEventPhoto(int attachmentID)
        {
            // Removes only the row. EventPhotos deletes the file separately through
            // EventAttachmentManager.
            ExecuteNonQuery("pribenix_EventPhoto_Delete", "@AttachmentID", attachmentID);
        }

        #endregion

        #region 照片评论

        public override void CreateUpdateEventPhotoComment(EventPhotoComment photoComment, DataProviderAction action)
        {
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                SqlCommand command = CreateCommand(connection, "pribenix_EventPhotoComment_CreateUpdate");
                // One procedure serves both actions, and @Action carries the DataProviderAction as
                // an integer.
                AddParameters(command, new object[] { "@Action", (int)action, "@AttachmentID", photoComment.AttachmentID, "@UserID", photoComment.UserID,
                    "@Author", photoComment.Author ?? string.Empty, "@Body", photoComment.Body ?? string.Empty,
                    "@AuditingStatus", (int)photoComment.AuditingStatus, "@UserHostAddress", photoComment.UserHostAddress ?? string.Empty });
                SqlParameter id = command.Parameters.Add("@CommentID", SqlDbType.Int);
                // InputOutput: the current CommentID is sent, and whatever value the procedure
                // leaves in it is copied back into photoComment.CommentID after the call.
                id.Direction = ParameterDirection.InputOutput;
                id.Value = photoComment.CommentID;
                connection.Open();
                command.ExecuteNonQuery();
                photoComment.CommentID = Convert.ToInt32(id.Value);
            }
        }

        public override void UpdateEventPhotoCommentAuditingStatus(List<int> commentIDs, AuditingStatuses auditingStatus)
        {
            ExecuteNonQuery("pribenix_EventPhotoComments_UpdateAuditingStatus", "@CommentIDs", JoinIDs(commentIDs), "@AuditingStatus", (int)auditingStatus);
        }

        public override void DeleteEventPhotoComment(int commentID, int attachmentID)
        {
            ExecuteNonQuery("pribenix_EventPhotoComment_Delete", "@CommentID", commentID, "@AttachmentID", attachmentID);
        }

        public override EventPhotoComment GetEventPhotoComment(int commentID)
        {
            // Maps one comment row. IsDeletedInDataBase is not read from the database and stays
            // false.
            return GetOne("pribenix_EventPhotoComment_Get", dr => new EventPhotoComment
            {
                CommentID = Convert.ToInt32(dr["CommentID"]),
                AttachmentID = Convert.ToInt32(dr["AttachmentID"]),
                UserID = Convert.ToInt32(dr["UserID"]),
                Author = Convert.ToString(dr["Author"]),
                Body = Convert.ToString(dr["Body"]),
                AuditingStatus = (AuditingStatuses)Convert.ToInt32(dr["AuditingStatus"]),
                UserHostAddress = Convert.ToString(dr["UserHostAddress"]),
                PostDate = Convert.ToDateTime(dr["PostDate"])
            }, "@CommentID", commentID);
        }

        public override BlockPagingID GetEventPhotoCommentIDs(int attachmentID, AuditingStatusesForDisplay? auditingStatusForDisplay, int maxRecords, int pageSize, int pageIndex)
        {
            // Uses the same procedure as GetEventPhotoCommentsForAdmin. This method fixes @UserID
            // at -1 and @Keywords at an empty string and filters by attachmentID; the other fixes
            // @AttachmentID at -1 instead.
            return GetIDs("pribenix_EventPhotoComments_GetForAdmin", maxRecords, "@UserID", -1, "@Keywords", string.Empty, "@AttachmentID", attachmentID,
                "@AuditingStatusForDisplay", Display(auditingStatusForDisplay), "@PageSize", pageSize, "@PageIndex", pageIndex);
        }

        public override BlockPagingID GetEventPhotoCommentsForAdmin(int userID, string keywords, AuditingStatusesForDisplay? auditingStatusForDisplay, int maxRecords, int pageSize, int pageIndex)
        {
            return GetIDs("pribenix_EventPhotoComments_GetForAdmin", maxRecords, "@UserID", userID, "@Keywords", keywords ?? string.Empty, "@AttachmentID", -1,
                "@AuditingStatusForDisplay", Display(auditingStatusForDisplay), "@PageSize", pageSize, "@PageIndex", pageIndex);
        }

        #endregion

        #region 留言

        public override EventPost GetEventPost(int postID)
        {
            return GetOne("pribenix_EventPost_Get", dr => new EventPost
            {
                PostID = Convert.ToInt32(dr["PostID"]),
                EventID = Convert.ToInt32(dr["EventID"]),
                UserID = Convert.ToInt32(dr["UserID"]),
                Author = Convert.ToString(dr["Author"]),
                Body = Convert.ToString(dr["Body"]),
                AuditingStatus = (AuditingStatuses)Convert.ToInt32(dr["AuditingStatus"]),
                UserHostAddress = Convert.ToString(dr["UserHostAddress"]),
                PostDate = Convert.ToDateTime(dr["PostDate"])
            }, "@PostID", postID);
        }

        public override BlockPagingID GetEventPostsForAdmin(int userID, string keywords, AuditingStatusesForDisplay? auditingStatusForDisplay, int maxRecords, int pageSize, int pageIndex)
        {
            // EventPosts passes PrimaryMaxRecords here, and GetIDs uses it to cap the reported
            // total.
            return GetIDs("pribenix_EventPosts_GetForAdmin", maxRecords, "@UserID", userID, "@Keywords", keywords ?? string.Empty,
                "@AuditingStatusForDisplay", Display(auditingStatusForDisplay), "@PageSize", pageSize, "@PageIndex", pageIndex);
        }

        public override void UpdateEventPostAuditingStatus(List<int> postIDs, AuditingStatuses auditingStatus)
        {
            ExecuteNonQuery("pribenix_EventPosts_UpdateAuditingStatus", "@PostIDs", JoinIDs(postIDs), "@AuditingStatus", (int)auditingStatus);
        }

        public override void DeleteEventPost(int postID)
        {
            ExecuteNonQuery("pribenix_EventPost_Delete", "@PostID", postID);
        }

        #endregion

        #region Populate

        private static EventThread PopulateEventThreadFromIDataReader(IDataReader dr)
        {
            // Every listed column must be present in the row. A missing name makes the reader
            // throw, and a DBNull in an integer, bool or date column makes Convert throw, while
            // string columns turn DBNull into an empty string.
            EventThread e = new EventThread();
            e.EventID = Convert.ToInt32(dr["EventID"]);
            e.EventName = Convert.ToString(dr["EventName"]);
            e.UserID = Convert.ToInt32(dr["UserID"]);
            e.Author = Convert.ToString(dr["Author"]);
            // A ClubID of 0 makes IsClubEvent report a personal event.
            e.ClubID = Convert.ToInt32(dr["ClubID"]);
            e.SiteCategoryID = Convert.ToInt32(dr["SiteCategoryID"]);
            e.AreaCode = Convert.ToString(dr["AreaCode"]);
            e.IsPublic = Convert.ToBoolean(dr["IsPublic"]);
            e.IsOnlyAllowClubMemberSignUp = Convert.ToBoolean(dr["IsOnlyAllowClubMemberSignUp"]);
            e.IsAllowAnonymousUserSignUp = Convert.ToBoolean(dr["IsAllowAnonymousUserSignUp"]);
            e.AllowMemberInviteFriend = Convert.ToBoolean(dr["AllowMemberInviteFriend"]);
            e.AllowMemberUploadPhoto = Convert.ToBoolean(dr["AllowMemberUploadPhoto"]);
            e.EventStatus = (EventStatuses)Convert.ToInt32(dr["EventStatus"]);
            e.LimitCount = Convert.ToInt32(dr["LimitCount"]);
            e.SurplusCount = Convert.ToInt32(dr["SurplusCount"]);
            e.StartTime = Convert.ToDateTime(dr["StartTime"]);
            e.EndTime = Convert.ToDateTime(dr["EndTime"]);
            e.SignEndTime = Convert.ToDateTime(dr["SignEndTime"]);
            e.Location = Convert.ToString(dr["Location"]);
            e.PayDescription = Convert.ToString(dr["PayDescription"]);
            // Only Body is set; BodyForDataTransmission reads the same value.
            e.Body = Convert.ToString(dr["Body"]);
            e.AuditingStatus = (AuditingStatuses)Convert.ToInt32(dr["AuditingStatus"]);
            e.MemberCount = Convert.ToInt32(dr["MemberCount"]);
            e.FavoriteCount = Convert.ToInt32(dr["FavoriteCount"]);
            e.FeaturedPhotoID = Convert.ToInt32(dr["FeaturedPhotoID"]);
            e.DateCreated = Convert.ToDateTime(dr["DateCreated"]);
            e.LastModified = Convert.ToDateTime(dr["LastModified"]);
            return e;
        }

        private static EventPhoto PopulateEventPhotoFromIDataReader(IDataReader dr)
        {
            EventPhoto photo = new EventPhoto();
            photo.AttachmentID = Convert.ToInt32(dr["AttachmentID"]);
            // The EventID setter stores the value in AssociateID.
            photo.EventID = Convert.ToInt32(dr["EventID"]);
            photo.UserID = Convert.ToInt32(dr["UserID"]);
            photo.Author = Convert.ToString(dr["Author"]);
            photo.FriendlyFileName = Convert.ToString(dr["FriendlyFileName"]);
            photo.FileName = Convert.ToString(dr["FileName"]);
            photo.ContentType = Convert.ToString(dr["ContentType"]);
            photo.ContentSize = Convert.ToInt64(dr["ContentSize"]);
            photo.Height = Convert.ToInt32(dr["Height"]);
            photo.Width = Convert.ToInt32(dr["Width"]);
            photo.Description = Convert.ToString(dr["Description"]);
            photo.UserHostAddress = Convert.ToString(dr["UserHostAddress"]);
            // Statuses are stored as integers and cast back; a number with no named member still
            // casts without error.
            photo.AuditingStatus = (AuditingStatuses)Convert.ToInt32(dr["AuditingStatus"]);
            photo.DateCreated = Convert.ToDateTime(dr["DateCreated"]);
            return photo;
        }

        #endregion
    }
}

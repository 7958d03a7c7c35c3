/*
 * SQL Server implementation of the service data provider. Each method opens its own connection,
 * runs one stored procedure named owner.procedure, and maps the rows into lists or settings
 * objects. Reads return empty lists or default settings, not null, when no rows come back. Writes
 * send null strings as empty strings.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace DalroNia.Common
{
    /// <summary>
    /// 公共服务的数据提供者（SQL Server）
    /// </summary>
    public class SqlServiceDataProvider : ServiceDataProvider
    {
        /// <summary>
        /// Owner prefix for procedure names; the constructor always replaces it.
        /// </summary>
        private string databaseOwner = "dbo";
        private string connectionString = null;

        /// <summary>
        /// Keeps the owner and connection string as given. Nothing is checked until a method first
        /// connects.
        /// </summary>
        public SqlServiceDataProvider(string databaseOwner, string connectionString)
        {
            this.databaseOwner = databaseOwner;
            this.connectionString = connectionString;
        }

        /// <summary>
        /// Builds a command for owner.procedure to run as a stored procedure, on a connection the
        /// caller opens.
        /// </summary>
        private SqlCommand CreateCommand(SqlConnection connection, string procedureName)
        {
            SqlCommand command = new SqlCommand(databaseOwner + "." + procedureName, connection);
            command.CommandType = CommandType.StoredProcedure;
            return command;
        }

        #region 提醒

        /// <summary>
        /// Loads every notice item as an ID and key pair. No filter is passed to the procedure.
        /// </summary>
        public override List<NoticeItem> GetNoticeItems()
        {
            List<NoticeItem> items = new List<NoticeItem>();
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                SqlCommand command = CreateCommand(connection, "pribenix_NoticeItems_Get");
                connection.Open();
                using (SqlDataReader dr = command.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    while (dr.Read())
                        items.Add(new NoticeItem { ItemID = (int)dr["ItemID"], ItemKey = (string)dr["ItemKey"] });
                }
            }
            return items;
        }

        /// <summary>
        /// Inserts one notice record. Each string has a fixed parameter size, and null becomes
        /// empty, so the procedure never receives DBNull.
        /// </summary>
        public override void CreateNoticeRecord(NoticeRecord record)
        {
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                SqlCommand command = CreateCommand(connection, "pribenix_NoticeRecord_Create");
                command.Parameters.Add("@ApplicationID", SqlDbType.Int).Value = record.ApplicationID;
                command.Parameters.Add("@NoticeItemID", SqlDbType.Int).Value = record.NoticeItemID;
                command.Parameters.Add("@NoticeItemKey", SqlDbType.NVarChar, 64).Value = record.NoticeItemKey ?? string.Empty;
                command.Parameters.Add("@UserID", SqlDbType.Int).Value = record.UserID;
                command.Parameters.Add("@Receiver", SqlDbType.NVarChar, 64).Value = record.Receiver ?? string.Empty;
                command.Parameters.Add("@LeadingActorUserID", SqlDbType.Int).Value = record.LeadingActorUserID;
                command.Parameters.Add("@LeadingActor", SqlDbType.NVarChar, 64).Value = record.LeadingActor ?? string.Empty;
                command.Parameters.Add("@LeadingActorUrl", SqlDbType.NVarChar, 512).Value = record.LeadingActorUrl ?? string.Empty;
                command.Parameters.Add("@RelativeItemID", SqlDbType.Int).Value = record.RelativeItemID;
                command.Parameters.Add("@RelativeItemName", SqlDbType.NVarChar, 512).Value = record.RelativeItemName ?? string.Empty;
                command.Parameters.Add("@RelativeItemUrl", SqlDbType.NVarChar, 512).Value = record.RelativeItemUrl ?? string.Empty;
                command.Parameters.Add("@Subject", SqlDbType.NVarChar, 1024).Value = record.Subject ?? string.Empty;
                command.Parameters.Add("@Body", SqlDbType.NText).Value = record.Body ?? string.Empty;
                command.Parameters.Add("@ProcessUrl", SqlDbType.NVarChar, 512).Value = record.ProcessUrl ?? string.Empty;
                connection.Open();
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Starts from an empty settings object for the user. Each returned row applies a notice
        /// item key with its e-mail and private-message flags. A user with no rows gets the
        /// object's own defaults.
        /// </summary>
        public override UserNoticeSettings GetUserNoticeSettings(int userID)
        {
            UserNoticeSettings settings = new UserNoticeSettings();
            settings.UserID = userID;
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                SqlCommand command = CreateCommand(connection, "pribenix_UserNoticeSettings_Get");
                command.Parameters.Add("@UserID", SqlDbType.Int).Value = userID;
                connection.Open();
                using (SqlDataReader dr = command.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    while (dr.Read())
                        settings.SetNoticeItem((string)dr["ItemKey"], (bool)dr["UseEmail"], (bool)dr["UsePrivateMessage"]);
                }
            }
            return settings;
        }

        #endregion

        #region 动态

        /// <summary>
        /// Loads every activity item with its key and owning application.
        /// </summary>
        public override List<ActivityItem> GetActivityItems()
        {
            List<ActivityItem> items = new List<ActivityItem>();
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                SqlCommand command = CreateCommand(connection, "pribenix_ActivityItems_Get");
                connection.Open();
                using (SqlDataReader dr = command.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    while (dr.Read())
                        items.Add(new ActivityItem { ItemID = (int)dr["ItemID"], ItemKey = (string)dr["ItemKey"], ApplicationID = (int)dr["ApplicationID"] });
                }
            }
            return items;
        }

        public override void CreateUserActivity(UserActivity activity)
        {
            CreateActivity("pribenix_UserActivity_Create", 0, activity.ApplicationID, activity.ActivityItemID, activity.LeadingActorUserID, activity.LeadingActor,
                activity.RelativeItemID, activity.RelativeItemName, activity.Subject, activity.Body, activity.IsPublic);
        }

        /// <summary>
        /// Writes one copy of the activity per receiver, each on its own connection with its own
        /// procedure call. An empty list writes nothing. No transaction spans the loop, so a
        /// failure part way through leaves the earlier copies written.
        /// </summary>
        public override void CreateFriendActivity(FriendActivity activity, List<int> receiverUserIDs)
        {
            foreach (int receiverUserID in receiverUserIDs)
            {
                CreateActivity("pribenix_FriendActivity_Create", receiverUserID, activity.ApplicationID, activity.ActivityItemID, activity.LeadingActorUserID, activity.LeadingActor,
                    activity.RelativeItemID, activity.RelativeItemName, activity.Subject, activity.Body, activity.IsPublic);
            }
        }

        private void CreateActivity(string procedureName, int userID, int applicationID, int activityItemID, int leadingActorUserID, string leadingActor,
            int relativeItemID, string relativeItemName, string subject, string body, bool isPublic)
        {
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                SqlCommand command = CreateCommand(connection, procedureName);
                // Only positive IDs add @UserID. The 0 from CreateUserActivity leaves it out, and
                // so would a receiver ID of 0 or less in the friend list.
                if (userID > 0)
                    command.Parameters.Add("@UserID", SqlDbType.Int).Value = userID;
                command.Parameters.Add("@ApplicationID", SqlDbType.Int).Value = applicationID;
                command.Parameters.Add("@ActivityItemID", SqlDbType.Int).Value = activityItemID;
                command.Parameters.Add("@LeadingActorUserID", SqlDbType.Int).Value = leadingActorUserID;
                command.Parameters.Add("@LeadingActor", SqlDbType.NVarChar, 64).Value = leadingActor ?? string.Empty;
                command.Parameters.Add("@RelativeItemID", SqlDbType.Int).Value = relativeItemID;
                command.Parameters.Add("@RelativeItemName", SqlDbType.NVarChar, 512).Value = relativeItemName ?? string.Empty;
                command.Parameters.Add("@Subject", SqlDbType.NVarChar, 1024).Value = subject ?? string.Empty;
                command.Parameters.Add("@Body", SqlDbType.NText).Value = body ?? string.Empty;
                command.Parameters.Add("@IsPublic", SqlDbType.Bit).Value = isPublic;
                connection.Open();
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Each returned ItemKey is added to ItemKeysOfNotSending. With no rows, that list stays as
        /// the settings object created it.
        /// </summary>
        public override UserActivitySettings GetUserActivitySettings(int userID)
        {
            UserActivitySettings settings = new UserActivitySettings();
            settings.UserID = userID;
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                SqlCommand command = CreateCommand(connection, "pribenix_UserActivitySettings_Get");
                command.Parameters.Add("@UserID", SqlDbType.Int).Value = userID;
                connection.Open();
                using (SqlDataReader dr = command.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    while (dr.Read())
                        settings.ItemKeysOfNotSending.Add((string)dr["ItemKey"]);
                }
            }
            return settings;
        }

        /// <summary>
        /// Returns the friends' user IDs as a list, which is empty when the procedure returns no
        /// rows.
        /// </summary>
        public override List<int> GetFriendUserIDs(int userID)
        {
            List<int> userIDs = new List<int>();
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                SqlCommand command = CreateCommand(connection, "pribenix_Activity_GetFriendUserIDs");
                command.Parameters.Add("@UserID", SqlDbType.Int).Value = userID;
                connection.Open();
                using (SqlDataReader dr = command.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    while (dr.Read())
                        userIDs.Add((int)dr["UserID"]);
                }
            }
            return userIDs;
        }

        #endregion

        #region 积分

        /// <summary>
        /// Loads every point rule, one row per item key, each with its four point amounts.
        /// </summary>
        public override List<UserPointItemRole> GetUserPointItemRoles()
        {
            List<UserPointItemRole> roles = new List<UserPointItemRole>();
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                SqlCommand command = CreateCommand(connection, "pribenix_UserPointItemRoles_Get");
                connection.Open();
                using (SqlDataReader dr = command.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    while (dr.Read())
                    {
                        roles.Add(new UserPointItemRole
                        {
                            ItemKey = (string)dr["ItemKey"],
                            ItemName = (string)dr["ItemName"],
                            BasicPoints = (int)dr["BasicPoints"],
                            ReportPoints = (int)dr["ReportPoints"],
                            CreditPoints = (int)dr["CreditPoints"],
                            TradePoints = (int)dr["TradePoints"]
                        });
                    }
                }
            }
            return roles;
        }

        /// <summary>
        /// Writes all records with one command on one open connection. An empty list opens the
        /// connection and writes nothing. A failure stops the loop, with the earlier records
        /// already written.
        /// </summary>
        public override void CreateUserPointRecords(List<UserPointRecord> records)
        {
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                SqlCommand command = CreateCommand(connection, "pribenix_UserPointRecord_Create");
                // The parameters are declared once without values. Each loop pass sets all five
                // before executing, so no record inherits a value from the one before.
                command.Parameters.Add("@UserID", SqlDbType.Int);
                command.Parameters.Add("@PointItemName", SqlDbType.NVarChar, 128);
                command.Parameters.Add("@PointCategory", SqlDbType.Int);
                command.Parameters.Add("@Points", SqlDbType.Int);
                command.Parameters.Add("@Description", SqlDbType.NVarChar, 512);
                // The connection is opened once, after the parameters are declared, and reused for
                // every record.
                connection.Open();
                foreach (UserPointRecord record in records)
                {
                    command.Parameters["@UserID"].Value = record.UserID;
                    command.Parameters["@PointItemName"].Value = record.PointItemName ?? string.Empty;
                    command.Parameters["@PointCategory"].Value = (int)record.PointCategory;
                    command.Parameters["@Points"].Value = record.Points;
                    command.Parameters["@Description"].Value = record.Description ?? string.Empty;
                    command.ExecuteNonQuery();
                }
            }
        }

        #endregion

        #region 地区

        /// <summary>
        /// Loads every area as a flat list, with each row's ParentID kept as it is.
        /// </summary>
        public override List<Area> GetAreas()
        {
            List<Area> areas = new List<Area>();
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                SqlCommand command = CreateCommand(connection, "pribenix_Areas_Get");
                connection.Open();
                using (SqlDataReader dr = command.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    while (dr.Read())
                        areas.Add(new Area { AreaID = (int)dr["AreaID"], ParentID = (int)dr["ParentID"], Name = (string)dr["Name"] });
                }
            }
            return areas;
        }

        #endregion
    }
}

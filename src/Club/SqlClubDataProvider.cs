/*
 * Reads and writes clubs, club members, club activities and per-club application settings through
 * SQL Server stored procedures. Every public method opens its own SqlConnection from
 * GetSqlConnection, builds a stored-procedure command with CreateCommand, binds parameters, and
 * maps rows with the Populate...FromIDataReader methods. Paged reads expect two result sets from
 * the procedure: first the page of rows, then a single total count. The owner and connection
 * string are set at construction and shared by all calls; nothing else is kept between calls.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

using DalroNia.Common;

namespace DalroNia.Club
{
    /// <summary>
    /// 群组的 SQL Server 数据提供者
    /// </summary>
    public class SqlClubDataProvider : ClubDataProvider
    {
        /// <summary>
        /// Schema prefix that CreateCommand joins to every procedure name; the shown constructor
        /// overwrites this default with its argument.
        /// </summary>
        private string databaseOwner = "dbo";
        private string connectionString = null;

        public SqlClubDataProvider(string databaseOwner, string connectionString)
        {
            this.databaseOwner = databaseOwner;
            this.connectionString = connectionString;
        }

        /// <summary>
        /// Any exception from the SqlConnection constructor, such as the ArgumentException raised
        /// for a malformed connection string, is wrapped in a PRIBENIXException so callers see one
        /// error type; the connection is not opened here, so server and login errors surface later
        /// at Open.
        /// </summary>
        private SqlConnection GetSqlConnection()
        {
            try
            {
                return new SqlConnection(connectionString);
            }
            catch
            {
                throw new PRIBENIXException(ExceptionType.CommonError, "SQL Connection String is invalid.");
            }
        }

        /// <summary>
        /// Builds databaseOwner + "." + procedureName, for example "dbo.pribenix_Club_Get", and
        /// marks the command as a stored procedure so the name is not parsed as SQL text.
        /// </summary>
        private SqlCommand CreateCommand(SqlConnection connection, string procedureName)
        {
            SqlCommand command = new SqlCommand(databaseOwner + "." + procedureName, connection);
            command.CommandType = CommandType.StoredProcedure;
            return command;
        }

        #region 群组

        public override Club GetClub(int clubID)
        {
            return GetClub(clubID, null);
        }

        public override Club GetClub(string domainName)
        {
            return GetClub(0, domainName);
        }

        /// <summary>
        /// Shared lookup for both public overloads: the ID overload passes a null name and the name
        /// overload passes ID 0, and the procedure receives both values. Only the first row is
        /// mapped; no row gives null.
        /// </summary>
        private Club GetClub(int clubID, string domainName)
        {
            using (SqlConnection connection = GetSqlConnection())
            {
                SqlCommand command = CreateCommand(connection, "pribenix_Club_Get");
                command.Parameters.Add("@ClubID", SqlDbType.Int).Value = clubID;
                // A null name is sent as DBNull, because a parameter whose Value is null is not
                // sent to the procedure at all.
                command.Parameters.Add("@DomainName", SqlDbType.NVarChar, 64).Value = (object)domainName ?? DBNull.Value;

                connection.Open();
                // CloseConnection makes disposing the reader close the connection; returning from
                // inside the using blocks still disposes both.
                using (SqlDataReader dr = command.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    if (dr.Read())
                        return PopulateClubFromIDataReader(dr);
                }
            }
            return null;
        }

        /// <summary>
        /// ClubQuery filters are forwarded to pribenix_Clubs_Get, and unset nullable filters become
        /// DBNull. Records holds the rows of the first result set; TotalRecords holds the first
        /// column of the second result set.
        /// </summary>
        public override PagingDataSet<Club> GetClubs(ClubQuery query)
        {
            using (SqlConnection connection = GetSqlConnection())
            {
                SqlCommand command = CreateCommand(connection, "pribenix_Clubs_Get");
                command.Parameters.Add("@ClubOwnerUserID", SqlDbType.Int).Value = query.ClubOwnerUserID;
                command.Parameters.Add("@ActorUserID", SqlDbType.Int).Value = query.ActorUserID;
                command.Parameters.Add("@IsPublic", SqlDbType.Bit).Value = query.IsPublic.HasValue ? (object)query.IsPublic.Value : DBNull.Value;
                command.Parameters.Add("@AuditingStatus", SqlDbType.Int).Value = query.AuditingStatus.HasValue ? (object)(int)query.AuditingStatus.Value : DBNull.Value;
                command.Parameters.Add("@ClubNameFilter", SqlDbType.NVarChar, 64).Value = query.ClubNameFilter;
                command.Parameters.Add("@PageIndex", SqlDbType.Int).Value = query.PageIndex;
                // With paging off, one page is sized to hold everything: MaxRecords when it is
                // positive, otherwise int.MaxValue. Example: EnablePaging false with MaxRecords 50
                // sends 50; with MaxRecords 0 it sends 2147483647.
                command.Parameters.Add("@PageSize", SqlDbType.Int).Value = query.EnablePaging ? query.PageSize : (query.MaxRecords > 0 ? query.MaxRecords : int.MaxValue);

                PagingDataSet<Club> clubs = new PagingDataSet<Club>();
                connection.Open();
                using (SqlDataReader dr = command.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    while (dr.Read())
                        clubs.Records.Add(PopulateClubFromIDataReader(dr));
                    // TotalRecords is set only if a second result set with at least one row comes
                    // back; otherwise it keeps its default.
                    if (dr.NextResult() && dr.Read())
                        clubs.TotalRecords = Convert.ToInt32(dr[0]);
                }
                // The set reports the query's PageIndex and PageSize as they were given.
                clubs.PageIndex = query.PageIndex;
                clubs.PageSize = query.PageSize;
                return clubs;
            }
        }

        /// <summary>
        /// Records one visit; the club page attribute passes 0 as visitorUserID for anonymous
        /// visitors.
        /// </summary>
        public override void CreateClubVisit(int clubID, int visitorUserID)
        {
            using (SqlConnection connection = GetSqlConnection())
            {
                SqlCommand command = CreateCommand(connection, "pribenix_ClubVisit_Create");
                command.Parameters.Add("@ClubID", SqlDbType.Int).Value = clubID;
                command.Parameters.Add("@VisitorUserID", SqlDbType.Int).Value = visitorUserID;

                connection.Open();
                command.ExecuteNonQuery();
            }
        }

        #endregion

        #region 成员

        /// <summary>
        /// Returns the membership row for this club and user, or null when the procedure returns no
        /// row.
        /// </summary>
        public override ClubMember GetMember(int clubID, int userID)
        {
            using (SqlConnection connection = GetSqlConnection())
            {
                SqlCommand command = CreateCommand(connection, "pribenix_ClubMember_Get");
                command.Parameters.Add("@ClubID", SqlDbType.Int).Value = clubID;
                command.Parameters.Add("@UserID", SqlDbType.Int).Value = userID;

                connection.Open();
                using (SqlDataReader dr = command.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    if (dr.Read())
                        return PopulateClubMemberFromIDataReader(dr);
                }
            }
            return null;
        }

        public override PagingDataSet<ClubMember> GetMembers(int clubID, ClubMemberStatuses? status, ClubMemberRoles? memberRole, int pageSize, int pageIndex)
        {
            using (SqlConnection connection = GetSqlConnection())
            {
                SqlCommand command = CreateCommand(connection, "pribenix_ClubMembers_Get");
                command.Parameters.Add("@ClubID", SqlDbType.Int).Value = clubID;
                // A null status or role is sent as DBNull, which leaves that filter to the
                // procedure; a set value is sent as its enum integer. As in GetClubs, rows come
                // from the first result set and the total from the second, and pageSize and
                // pageIndex are passed through unchanged.
                command.Parameters.Add("@Status", SqlDbType.Int).Value = status.HasValue ? (object)(int)status.Value : DBNull.Value;
                command.Parameters.Add("@MemberRole", SqlDbType.Int).Value = memberRole.HasValue ? (object)(int)memberRole.Value : DBNull.Value;
                command.Parameters.Add("@PageSize", SqlDbType.Int).Value = pageSize;
                command.Parameters.Add("@PageIndex", SqlDbType.Int).Value = pageIndex;

                PagingDataSet<ClubMember> members = new PagingDataSet<ClubMember>();
                connection.Open();
                using (SqlDataReader dr = command.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    while (dr.Read())
                        members.Records.Add(PopulateClubMemberFromIDataReader(dr));
                    if (dr.NextResult() && dr.Read())
                        members.TotalRecords = Convert.ToInt32(dr[0]);
                }
                members.PageIndex = pageIndex;
                members.PageSize = pageSize;
                return members;
            }
        }

        #endregion

        #region 群组动态

        public override int CreateClubActivity(ClubActivity activity)
        {
            using (SqlConnection connection = GetSqlConnection())
            {
                SqlCommand command = CreateCommand(connection, "pribenix_ClubActivity_Create");
                command.Parameters.Add("@ApplicationID", SqlDbType.Int).Value = activity.ApplicationID;
                command.Parameters.Add("@ClubID", SqlDbType.Int).Value = activity.ClubID;
                command.Parameters.Add("@LeadingActorUserID", SqlDbType.Int).Value = activity.LeadingActorUserID;
                command.Parameters.Add("@LeadingActor", SqlDbType.NVarChar, 64).Value = activity.LeadingActor ?? string.Empty;
                command.Parameters.Add("@Subject", SqlDbType.NVarChar, 1024).Value = activity.Subject ?? string.Empty;
                command.Parameters.Add("@Body", SqlDbType.NText).Value = activity.Body ?? string.Empty;
                command.Parameters.Add("@RelativeItemID", SqlDbType.Int).Value = activity.RelativeItemID;
                command.Parameters.Add("@RelativeItemName", SqlDbType.NVarChar, 512).Value = activity.RelativeItemName ?? string.Empty;
                command.Parameters.Add("@ActivityID", SqlDbType.Int).Direction = ParameterDirection.Output;
                connection.Open();
                command.ExecuteNonQuery();
                return Convert.ToInt32(command.Parameters["@ActivityID"].Value);
            }
        }

        /// <summary>
        /// Opens one connection and makes one procedure call per receiver, so n receivers cost n
        /// round trips. The calls share no transaction: if one fails, earlier receivers have
        /// already been sent the activity and later ones are not. An empty list opens the
        /// connection and does nothing else.
        /// </summary>
        public override void SendClubActivityToMembers(int activityID, int applicationID, List<int> receiverUserIDs)
        {
            using (SqlConnection connection = GetSqlConnection())
            {
                connection.Open();
                foreach (int receiverUserID in receiverUserIDs)
                {
                    SqlCommand command = CreateCommand(connection, "pribenix_ClubActivity_SendToMember");
                    command.Parameters.Add("@ActivityID", SqlDbType.Int).Value = activityID;
                    command.Parameters.Add("@ApplicationID", SqlDbType.Int).Value = applicationID;
                    command.Parameters.Add("@UserID", SqlDbType.Int).Value = receiverUserID;
                    command.ExecuteNonQuery();
                }
            }
        }

        #endregion

        #region 群组的应用设置

        public override void UpdateClubApplicationSettingss(List<ClubApplicationSettings> clubApplicationSettings)
        {
            // A null list returns before any connection is opened.
            if (clubApplicationSettings == null)
                return;

            using (SqlConnection connection = GetSqlConnection())
            {
                connection.Open();
                // Each settings object is written by its own call on the shared open connection,
                // in list order and with no enclosing transaction; null display names are sent as
                // empty strings.
                foreach (ClubApplicationSettings settings in clubApplicationSettings)
                {
                    SqlCommand command = CreateCommand(connection, "pribenix_ClubApplicationSettings_Update");
                    command.Parameters.Add("@ClubID", SqlDbType.Int).Value = settings.ClubID;
                    command.Parameters.Add("@ApplicationID", SqlDbType.Int).Value = settings.ApplicationID;
                    command.Parameters.Add("@DisplayInClubDomain", SqlDbType.Bit).Value = settings.DisplayInClubDomain;
                    command.Parameters.Add("@DisplayNameInClubDomain", SqlDbType.NVarChar, 64).Value = settings.DisplayNameInClubDomain ?? string.Empty;
                    command.Parameters.Add("@ItemCount", SqlDbType.Int).Value = settings.ItemCount;
                    command.ExecuteNonQuery();
                }
            }
        }

        public override Dictionary<int, ClubApplicationSettings> GetClubApplicationSettingss(int clubID)
        {
            Dictionary<int, ClubApplicationSettings> dictionary = new Dictionary<int, ClubApplicationSettings>();
            using (SqlConnection connection = GetSqlConnection())
            {
                SqlCommand command = CreateCommand(connection, "pribenix_ClubApplicationSettingss_Get");
                command.Parameters.Add("@ClubID", SqlDbType.Int).Value = clubID;

                connection.Open();
                using (SqlDataReader dr = command.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    while (dr.Read())
                    {
                        ClubApplicationSettings settings = PopulateClubApplicationSettingsFromIDataReader(dr);
                        // Keyed by ApplicationID, so when two rows share an ID the later row
                        // replaces the earlier one. A club with no rows yields an empty
                        // dictionary, never null.
                        dictionary[settings.ApplicationID] = settings;
                    }
                }
            }
            return dictionary;
        }

        #endregion
    }
}

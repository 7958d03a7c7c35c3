/*
 * Stores mini-blog threads, comments and sections in SQL Server by calling stored procedures named
 * with the configured database owner in front. Each public method opens its own connection;
 * Procedure builds the command, AddAuditingFilter and AddPaging add the shared parameters for the
 * list methods, and ExecuteForIDs runs a delete or status-update procedure once per id. Create
 * methods read the new id from an output parameter, Get methods build objects through the base
 * class Populate helpers, and list methods read the rows followed by a second result set holding
 * the total count.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using DalroNia.Common;

namespace DalroNia.MiniBlog
{
    /// <summary>
    /// MiniBlogs（迷你博客第一代：006 的控制器与模块）的 SQL Server 数据提供者
    /// </summary>
    public class SqlMiniBlogsDataProvider : MiniBlogDataProvider
    {
        private string databaseOwner = "dbo";
        private string connectionString = null;

        /// <summary>
        /// Supplied from the provider configuration; databaseOwner replaces the "dbo" default
        /// before any command is built.
        /// </summary>
        public SqlMiniBlogsDataProvider(string databaseOwner, string connectionString)
        {
            this.databaseOwner = databaseOwner;
            this.connectionString = connectionString;
        }

        /// <summary>
        /// Owner dbo and name pribenix_MiniBlogThread_Get give dbo.pribenix_MiniBlogThread_Get. The
        /// command is bound to the caller's connection, which must be opened before executing.
        /// </summary>
        private SqlCommand Procedure(SqlConnection connection, string name)
        {
            SqlCommand cmd = new SqlCommand(databaseOwner + "." + name, connection);
            cmd.CommandType = CommandType.StoredProcedure;
            return cmd;
        }

        /// <summary>
        /// 审核状态的筛选：等于 exact，或大于 above（与其它应用的数据提供者相同的取法）
        /// </summary>
        private static void AddAuditingFilter(SqlCommand cmd, AuditingStatusesForDisplay? status)
        {
            // Both parameters are always added and default to DBNull, so a null status, or any
            // value not listed in the switch, filters on neither.
            object exact = DBNull.Value;
            object above = DBNull.Value;
            if (status != null)
            {
                switch (status.Value)
                {
                    case AuditingStatusesForDisplay.Pending:
                    case AuditingStatusesForDisplay.Success:
                    case AuditingStatusesForDisplay.Rejected:
                    case AuditingStatusesForDisplay.Editted:
                        // The four single states are matched exactly: Rejected, say, sends its own
                        // number as @AuditingStatus and leaves @AuditingStatusAbove null.
                        exact = (int)status.Value;
                        break;
                    case AuditingStatusesForDisplay.ALL_GREATER_THAN_REJECTED:
                    case AuditingStatusesForDisplay.AllAllowedEx:
                    case AuditingStatusesForDisplay.WAITING_GREATER_THAN_REJECTED:
                        // The combined values are sent as @AuditingStatusAbove, the greater-than
                        // bound, with @AuditingStatus left null.
                        above = (int)status.Value;
                        break;
                }
            }
            cmd.Parameters.Add("@AuditingStatus", SqlDbType.Int).Value = exact;
            cmd.Parameters.Add("@AuditingStatusAbove", SqlDbType.Int).Value = above;
        }

        private static void AddPaging(SqlCommand cmd, bool enablePaging, int pageIndex, int pageSize)
        {
            // Callers count pages from 1 while the procedure gets a 0-based index: page 3 of size
            // 20 sends 2 and 20. With paging off it sends 0 and int.MaxValue, so the first page
            // holds every row.
            cmd.Parameters.Add("@PageIndex", SqlDbType.Int).Value = enablePaging ? pageIndex - 1 : 0;
            cmd.Parameters.Add("@PageSize", SqlDbType.Int).Value = enablePaging ? pageSize : int.MaxValue;
        }

        #region Thread

        public override void CreateThread(MiniBlogThread thread)
        {
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                SqlCommand cmd = Procedure(connection, "pribenix_MiniBlogThread_Create");
                // The procedure fills this output with the new id, read back after
                // ExecuteNonQuery; Convert.ToInt32 throws if it is left null.
                cmd.Parameters.Add("@ThreadID", SqlDbType.Int).Direction = ParameterDirection.Output;
                cmd.Parameters.Add("@OwnerUserID", SqlDbType.Int).Value = thread.OwnerUserID;
                cmd.Parameters.Add("@UserID", SqlDbType.Int).Value = thread.UserID;
                // Null text fields are sent as empty strings; Author and PostSource are declared
                // with size 64 and Body with 4000.
                cmd.Parameters.Add("@Author", SqlDbType.NVarChar, 64).Value = thread.Author ?? string.Empty;
                cmd.Parameters.Add("@Body", SqlDbType.NVarChar, 4000).Value = thread.Body ?? string.Empty;
                cmd.Parameters.Add("@AuditingStatus", SqlDbType.Int).Value = (int)thread.AuditingStatus;
                cmd.Parameters.Add("@PostMode", SqlDbType.Int).Value = (int)thread.PostMode;
                cmd.Parameters.Add("@PostSource", SqlDbType.NVarChar, 64).Value = thread.PostSource ?? string.Empty;
                connection.Open();
                cmd.ExecuteNonQuery();
                thread.ThreadID = Convert.ToInt32(cmd.Parameters["@ThreadID"].Value);
                // DateCreated comes from this machine's local clock after the insert, not from the
                // database row.
                thread.DateCreated = DateTime.Now;
            }
        }

        public override void DeleteThread(int threadID)
        {
            // A single delete goes through ExecuteForIDs as a one-element list with no status
            // parameter.
            ExecuteForIDs("pribenix_MiniBlogThread_Delete", "@ThreadID", new List<int> { threadID }, null);
        }

        public override void UpdateThreadAuditingStatuses(List<int> threadIDs, AuditingStatuses auditingStatus)
        {
            // Every id gets the same auditingStatus, one procedure call per id.
            ExecuteForIDs("pribenix_MiniBlogThread_UpdateAuditingStatus", "@ThreadID", threadIDs, auditingStatus);
        }

        public override MiniBlogThread GetThread(int threadID)
        {
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                SqlCommand cmd = Procedure(connection, "pribenix_MiniBlogThread_Get");
                cmd.Parameters.Add("@ThreadID", SqlDbType.Int).Value = threadID;
                connection.Open();
                using (SqlDataReader reader = cmd.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    // Only the first row is read; no row gives null instead of an exception.
                    return reader.Read() ? PopulateThreadFromIDataReader(reader) : null;
                }
            }
        }

        public override PagingDataSet<MiniBlogThread> GetThreads(MiniBlogThreadQuery query)
        {
            PagingDataSet<MiniBlogThread> threads = new PagingDataSet<MiniBlogThread>();
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                SqlCommand cmd = Procedure(connection, "pribenix_MiniBlogThreads_Get");
                cmd.Parameters.Add("@OwnerUserID", SqlDbType.Int).Value = query.OwnerUserID;
                // UserIDForSearchFriend is passed straight through; how it combines with the owner
                // filter is decided inside the procedure.
                cmd.Parameters.Add("@UserIDForSearchFriend", SqlDbType.Int).Value = query.UserIDForSearchFriend;
                AddAuditingFilter(cmd, query.AuditingStatusForDisplay);
                AddPaging(cmd, query.EnablePaging, query.PageIndex, query.PageSize);
                connection.Open();
                using (SqlDataReader reader = cmd.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    while (reader.Read())
                        threads.Records.Add(PopulateThreadFromIDataReader(reader));
                    // The total count comes from a second result set; if the procedure returns
                    // none or it is empty, TotalRecords keeps its default.
                    if (reader.NextResult() && reader.Read())
                        threads.TotalRecords = Convert.ToInt32(reader[0]);
                }
            }
            // PageIndex and PageSize echo the query as given, even with paging off, when the
            // procedure received 0 and int.MaxValue instead.
            threads.PageIndex = query.PageIndex;
            threads.PageSize = query.PageSize;
            return threads;
        }

        #endregion

        #region Comment

        public override void CreateComment(MiniBlogComment comment)
        {
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                SqlCommand cmd = Procedure(connection, "pribenix_MiniBlogComment_Create");
                // Same pattern as CreateThread: the output @CommentID becomes the new id and
                // DateCreated is set locally after the insert.
                cmd.Parameters.Add("@CommentID", SqlDbType.Int).Direction = ParameterDirection.Output;
                cmd.Parameters.Add("@ThreadID", SqlDbType.Int).Value = comment.ThreadID;
                cmd.Parameters.Add("@OwnerUserID", SqlDbType.Int).Value = comment.OwnerUserID;
                cmd.Parameters.Add("@UserID", SqlDbType.Int).Value = comment.UserID;
                cmd.Parameters.Add("@Author", SqlDbType.NVarChar, 64).Value = comment.Author ?? string.Empty;
                // Comment bodies are declared with size 1024, against 4000 for thread bodies.
                cmd.Parameters.Add("@Body", SqlDbType.NVarChar, 1024).Value = comment.Body ?? string.Empty;
                cmd.Parameters.Add("@AuditingStatus", SqlDbType.Int).Value = (int)comment.AuditingStatus;
                cmd.Parameters.Add("@PostMode", SqlDbType.Int).Value = (int)comment.PostMode;
                cmd.Parameters.Add("@PostSource", SqlDbType.NVarChar, 64).Value = comment.PostSource ?? string.Empty;
                connection.Open();
                cmd.ExecuteNonQuery();
                comment.CommentID = Convert.ToInt32(cmd.Parameters["@CommentID"].Value);
                comment.DateCreated = DateTime.Now;
            }
        }

        public override void DeleteComment(int commentID)
        {
            // Deletes one comment through ExecuteForIDs with no status.
            ExecuteForIDs("pribenix_MiniBlogComment_Delete", "@CommentID", new List<int> { commentID }, null);
        }

        public override void UpdateCommentAuditingStatuses(List<int> commentIDs, AuditingStatuses auditingStatus)
        {
            ExecuteForIDs("pribenix_MiniBlogComment_UpdateAuditingStatus", "@CommentID", commentIDs, auditingStatus);
        }

        public override MiniBlogComment GetComment(int commentID)
        {
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                SqlCommand cmd = Procedure(connection, "pribenix_MiniBlogComment_Get");
                cmd.Parameters.Add("@CommentID", SqlDbType.Int).Value = commentID;
                connection.Open();
                using (SqlDataReader reader = cmd.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    return reader.Read() ? PopulateCommentFromIDataReader(reader) : null;
                }
            }
        }

        public override PagingDataSet<MiniBlogComment> GetComments(MiniBlogCommentQuery query)
        {
            PagingDataSet<MiniBlogComment> comments = new PagingDataSet<MiniBlogComment>();
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                SqlCommand cmd = Procedure(connection, "pribenix_MiniBlogComments_Get");
                cmd.Parameters.Add("@ThreadID", SqlDbType.Int).Value = query.ThreadID;
                cmd.Parameters.Add("@OwnerUserID", SqlDbType.Int).Value = query.OwnerUserID;
                // Thread, owner and author ids are all sent; which of them narrow the result is
                // decided by the procedure.
                cmd.Parameters.Add("@UserID", SqlDbType.Int).Value = query.UserID;
                AddAuditingFilter(cmd, query.AuditingStatusForDisplay);
                AddPaging(cmd, query.EnablePaging, query.PageIndex, query.PageSize);
                connection.Open();
                using (SqlDataReader reader = cmd.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    while (reader.Read())
                        comments.Records.Add(PopulateCommentFromIDataReader(reader));
                    // Total count read from the second result set as in GetThreads.
                    if (reader.NextResult() && reader.Read())
                        comments.TotalRecords = Convert.ToInt32(reader[0]);
                }
            }
            comments.PageIndex = query.PageIndex;
            comments.PageSize = query.PageSize;
            return comments;
        }

        #endregion

        #region Section

        public override MiniBlogSection GetSection(int ownerUserID, bool autoCreateIfNotExists)
        {
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                SqlCommand cmd = Procedure(connection, "pribenix_MiniBlogSection_Get");
                cmd.Parameters.Add("@OwnerUserID", SqlDbType.Int).Value = ownerUserID;
                // With @AutoCreate set the procedure may create the section before returning it;
                // no row still yields null.
                cmd.Parameters.Add("@AutoCreate", SqlDbType.Bit).Value = autoCreateIfNotExists;
                connection.Open();
                using (SqlDataReader reader = cmd.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    return reader.Read() ? PopulateSectionFromIDataReader(reader) : null;
                }
            }
        }

        public override void DeleteUser(int userID)
        {
            // Runs pribenix_MiniBlog_DeleteUser for this one user id through the per-id helper.
            ExecuteForIDs("pribenix_MiniBlog_DeleteUser", "@UserID", new List<int> { userID }, null);
        }

        #endregion

        /// <summary>
        /// 对每个ID执行一次存储过程（auditingStatus 不为空时一并传入 @AuditingStatus）
        /// </summary>
        private void ExecuteForIDs(string procedure, string idParameter, List<int> ids, AuditingStatuses? auditingStatus)
        {
            // One connection and one command serve all ids: the id parameter is added without a
            // value and set before each execution, and @AuditingStatus is added only when a status
            // is given. No transaction is opened, so if one call throws, ids processed before it
            // stay changed and later ones are not run.
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                SqlCommand cmd = Procedure(connection, procedure);
                cmd.Parameters.Add(idParameter, SqlDbType.Int);
                if (auditingStatus != null)
                    cmd.Parameters.Add("@AuditingStatus", SqlDbType.Int).Value = (int)auditingStatus.Value;
                connection.Open();
                // An empty list opens and closes the connection without running the procedure.
                foreach (int id in ids)
                {
                    cmd.Parameters[idParameter].Value = id;
                    cmd.ExecuteNonQuery();
                }
            }
        }
    }
}

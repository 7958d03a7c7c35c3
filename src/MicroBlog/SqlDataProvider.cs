/*
 * Maps microblog data operations to SQL Server stored procedure calls, covering threads, comments,
 * topics, screens, follows, favorites and per-user settings. Each public method builds a fresh
 * SqlConnection from one of two connection strings held in fields and opens it. It then runs one
 * procedure, or one procedure repeatedly for list inputs, and the connection is disposed at the
 * end of its using block, so none is kept between calls. Paged ID queries assemble FROM and WHERE
 * text and pass it to one of two shared paging procedures, returning the IDs wrapped in
 * BlockPagingID. Single-row reads hand the current reader row to Populate…FromIDataReader helpers,
 * and creates copy generated IDs from output parameters back onto the object passed in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.SqlClient;

using DalroNia.Common;
using DalroNia.Utils;

namespace DalroNia.MicroBlog
{
    /// <summary>
    /// Holds no per-call state: the three fields are set once by the constructor and only read
    /// afterwards. Every procedure and table name is built as owner + "." + name at call time, so
    /// changing the owner changes every object the provider touches.
    /// </summary>
    public class SqlMicroBlogDataProvider : MicroBlogDataProvider
    {
        /// <summary>
        /// Schema prefix placed before every procedure and table name; with "dbo", the thread
        /// getter calls "dbo.pribenix_MicroBlogThread_Get". The constructor always overwrites this
        /// initial value.
        /// </summary>
        private string databaseOwner = "dbo";
        /// <summary>
        /// Connection string used for every write, and for the reads that take a flag asking to
        /// read from the write database or that always run against it, such as the admin listings.
        /// </summary>
        private string writableConnectionString = null;
        /// <summary>
        /// Connection string used for ordinary lookups and most paged listings; writes never go
        /// through it.
        /// </summary>
        private string readOnlyConnectionString = null;

        /// <summary>
        /// Stores the three values as given, with no validation. A null owner makes every name
        /// start with a bare ".", because string concatenation turns null into an empty string.
        /// </summary>
        public SqlMicroBlogDataProvider(string databaseOwner, string writableConnectionString, string readOnlyConnectionString)
        {
            this.databaseOwner = databaseOwner;
            this.writableConnectionString = writableConnectionString;
            this.readOnlyConnectionString = readOnlyConnectionString;
        }

        /// <summary>
        /// Only constructs the SqlConnection and does not open it, so an unreachable server
        /// surfaces later at conn.Open() in the caller, not here. The caller owns the returned
        /// connection and disposes it through its using block.
        /// </summary>
        private SqlConnection GetWritableConnection()
        {
            try
            {
                // The SqlConnection constructor parses the connection string, so a malformed
                // string fails at this point and is caught below.
                return new SqlConnection(writableConnectionString);
            }
            catch
            {
                // Any construction failure is rethrown as PRIBENIXException of the data-provider
                // type, with the offending connection string in the message, and the original
                // exception is not attached.
                throw new PRIBENIXException(ExceptionTypes.Instance().DataProvider(), string.Format("SQL Connection String {0} is invalid.", writableConnectionString));
            }
        }

        /// <summary>
        /// Doubles each single quote so that a value can be placed between quotes in the WHERE text
        /// sent to the paging procedures without closing the literal early. It is used only on the
        /// free-text search inputs of the admin listings.
        /// </summary>
        private static string EscapeSqlStringLiteral(string value)
        {
            // For example, "it's" becomes "it''s", which SQL Server reads back as it's inside a
            // quoted literal. A null value would throw a NullReferenceException here, and every
            // caller checks string.IsNullOrEmpty first.
            return value.Replace("'", "''");
        }

        /// <summary>
        /// Mirrors GetWritableConnection for the read-only string. The connection is not opened
        /// here, and a malformed string is reported with the same exception type and message
        /// format.
        /// </summary>
        private SqlConnection GetReadOnlyConnection()
        {
            try
            {
                return new SqlConnection(readOnlyConnectionString);
            }
            catch
            {
                throw new PRIBENIXException(ExceptionTypes.Instance().DataProvider(), string.Format("SQL Connection String {0} is invalid.", readOnlyConnectionString));
            }
        }

        /// <summary>
        /// Writes the theme settings of one user through a single procedure call. The procedure
        /// decides whether to insert or update the row for the user ID.
        /// </summary>
        public override void UpdateUserData(MicroBlogUserData userData)
        {
            using (SqlConnection conn = GetWritableConnection())
            {
                // Commands here are created per call and bound to the local connection. A command
                // built for one connection cannot be reused after that connection is disposed.
                SqlCommand sqlCommand = new SqlCommand(databaseOwner + ".pribenix_MicroBlogUserData_Update", conn);
                sqlCommand.CommandType = CommandType.StoredProcedure;
                sqlCommand.Parameters.Add("@UserID", SqlDbType.Int).Value = userData.UserID;
                // The declared sizes, 128 for both theme strings, cap how much text the parameter
                // carries to the procedure.
                sqlCommand.Parameters.Add("@Theme", SqlDbType.NVarChar, 128).Value = userData.Theme;
                sqlCommand.Parameters.Add("@ThemeAppearance", SqlDbType.NVarChar, 128).Value = userData.ThemeAppearance;
                // Open, execute and Close run in that order. If ExecuteNonQuery throws, Close is
                // skipped, but the using block still disposes the connection and returns it to the
                // pool.
                conn.Open();
                sqlCommand.ExecuteNonQuery();
                conn.Close();
            }
        }

        /// <summary>
        /// Returns a MicroBlogUserData for the user. When no row exists, the result is a new,
        /// default-constructed object rather than null, unlike GetThread, GetComment and the other
        /// single-entity getters, which return null.
        /// </summary>
        public override MicroBlogUserData GetUserData(int userID, bool isReadFromWriteDB)
        {
            // When isReadFromWriteDB is true, the query goes to the writable database. This lets a
            // caller that has just written data read it back without depending on the read-only
            // side having caught up.
            using (SqlConnection conn = isReadFromWriteDB ? GetWritableConnection() : GetReadOnlyConnection())
            {
                SqlCommand sqlCommand = new SqlCommand(databaseOwner + ".pribenix_MicroBlogUserData_Get", conn);
                sqlCommand.CommandType = CommandType.StoredProcedure;
                sqlCommand.Parameters.Add("@UserID", SqlDbType.Int).Value = userID;
                // Pre-created so that an empty result still yields a non-null object; the
                // populated instance from the reader replaces it only when a row is found.
                MicroBlogUserData userData = new MicroBlogUserData();
                conn.Open();
                // CommandBehavior.CloseConnection closes the connection when the reader closes.
                // The later conn.Close() is then a second close on an already-closed connection,
                // which SqlConnection allows.
                using (SqlDataReader dr = sqlCommand.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    // Reads only the first row; any further rows returned by the procedure are
                    // ignored.
                    if (dr.Read())
                    {
                        userData = PopulateMicroBlogUserDataFromIDataReader(dr);
                    }
                    dr.Close();
                }
                // The command is disposed explicitly because, unlike in the list methods, it is
                // not wrapped in a using block.
                sqlCommand.Dispose();
                conn.Close();
                return userData;
            }
        }

        /// <summary>
        /// Returns up to maxRecords user IDs ordered by the chosen statistic, as a single block
        /// with no total count. The pageSize and pageIndex arguments do not reach the query: it
        /// always requests page 0 sized maxRecords.
        /// </summary>
        public override BlockPagingID GetUserIDs(UserDataSortBy sortBy, int maxRecords, int pageSize, int pageIndex)
        {
            using (SqlConnection conn = GetReadOnlyConnection())
            {
                // The "WithNotIn" paging procedure takes a free-form ORDER BY text plus a unique
                // key field, whereas pribenix_Common_GetPagingRecords takes one sort field and a
                // direction. That is why the sort choices below are expressed as full ORDER BY
                // fragments.
                SqlCommand sqlCommand = new SqlCommand(databaseOwner + ".pribenix_Common_GetPagingRecordsWithNotIn", conn);
                sqlCommand.CommandType = CommandType.StoredProcedure;
                StringBuilder fromClause = new StringBuilder();
                StringBuilder whereClause = new StringBuilder();

                // WITH (NOLOCK) lets SQL Server read the table without taking shared locks, so the
                // list may include rows from uncommitted transactions but does not wait on
                // writers.
                fromClause.AppendFormat("{0}.pribenix_MicroBlogUserDatas U with (nolock)", databaseOwner);

                string orderByClause;
                // Each case maps the enum to a descending ORDER BY text. DateCreated is
                // represented by MostRecentThreadID, so users are ordered by the ID of their most
                // recent thread rather than by a date column.
                switch (sortBy)
                {
                    case UserDataSortBy.DateCreated:
                        orderByClause = " U.MostRecentThreadID desc ";
                        break;
                    case UserDataSortBy.FollowerCount:
                        orderByClause = " U.FollowerCount desc ";
                        break;
                    case UserDataSortBy.StageFollowerCount:
                        orderByClause = " U.StageFollowerCount desc ";
                        break;
                    case UserDataSortBy.ThreadCount:
                        orderByClause = " U.ThreadCount desc ";
                        break;
                    // Any sortBy value not listed above falls back to the same ordering as
                    // DateCreated.
                    default:
                        orderByClause = " U.MostRecentThreadID desc ";
                        break;
                }
              
                // No filter is added in this method, so the WHERE text sent below is an empty
                // string and the whole table is ranked.
                if (whereClause.Length > 0) whereClause.Remove(0, 5);
                // With page index 0 and page size maxRecords, the procedure returns only the first
                // maxRecords rows of the ordering. For example, maxRecords 100 yields at most the
                // top 100 user IDs.
                sqlCommand.Parameters.Add("@PageIndex", SqlDbType.Int).Value = 0;
                sqlCommand.Parameters.Add("@PageSize", SqlDbType.Int).Value = maxRecords;
                sqlCommand.Parameters.Add("@FromClause", SqlDbType.VarChar, 1024).Value = fromClause.ToString();
                // The selected field determines the column name read from the reader below,
                // "UserID"; changing one requires changing the other.
                sqlCommand.Parameters.Add("@SelectFields", SqlDbType.VarChar, 512).Value = "U.UserID";
                sqlCommand.Parameters.Add("@WhereClause", SqlDbType.NVarChar, 4000).Value = whereClause.ToString();
                sqlCommand.Parameters.Add("@OrderByClause", SqlDbType.VarChar, 256).Value = orderByClause;
                // The unique field is the key the WithNotIn procedure uses to exclude earlier
                // rows, so it must identify a row uniquely; here it is the user ID.
                sqlCommand.Parameters.Add("@UniqueField", SqlDbType.VarChar, 512).Value = "U.UserID";
                // The record count is not requested, and the @TotalRecords output below is never
                // read back in this method.
                sqlCommand.Parameters.Add("@ReturnRecordCount", SqlDbType.Bit).Value = false;
                sqlCommand.Parameters.Add("@MaxRecords", SqlDbType.Int).Value = maxRecords;
                sqlCommand.Parameters.Add("@TotalRecords", SqlDbType.Int).Direction = ParameterDirection.Output;

                List<int> keys = new List<int>();
                conn.Open();
                using (SqlDataReader dr = sqlCommand.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    while (dr.Read())
                    {
                        // Convert.ToInt32 accepts whatever integer type the column arrives as. A
                        // DBNull value in this column would throw.
                        keys.Add(Convert.ToInt32(dr["UserID"]));
                    }
                    dr.Close();
                }
                conn.Close();
                // The one-argument BlockPagingID constructor is used because no total record count
                // was fetched for this query.
                BlockPagingID pagingID = new BlockPagingID(keys);
                return pagingID;
            }
        }

        /// <summary>
        /// Returns every favorite thread ID of the user, in the order the procedure yields them. An
        /// empty list, never null, is returned when the user has none.
        /// </summary>
        public override List<int> GetAllFavoriteThreadIDs(int userID)
        {
            using (SqlConnection conn = GetReadOnlyConnection())
            {
                // The command is wrapped in using here, so it is disposed even if reading throws,
                // and no explicit Dispose call is needed.
                using (SqlCommand sqlCommand = new SqlCommand(databaseOwner + ".pribenix_MicroBlogFavoriteThreadIDs_Get", conn))
                {
                    sqlCommand.CommandType = CommandType.StoredProcedure;
                    sqlCommand.Parameters.Add("@UserID", SqlDbType.Int).Value = userID;

                    List<int> threadIDs = new List<int>();
                    conn.Open();
                    using (SqlDataReader dr = sqlCommand.ExecuteReader(CommandBehavior.CloseConnection))
                    {
                        while (dr.Read())
                        {
                            // Only the ThreadID column is read; the procedure must return a column
                            // with exactly that name.
                            threadIDs.Add(Convert.ToInt32(dr["ThreadID"]));
                        }
                        dr.Close();
                    }
                    conn.Close();
                    return threadIDs;
                }
            }
        }

        /// <summary>
        /// Lists all items on a screen, pairing each screen item ID with the thread it shows. The
        /// result is never null and may be empty.
        /// </summary>
        public override List<ScreenItem> GetAllThreadIDsOfScreen(int screenID)
        {
            using (SqlConnection conn = GetReadOnlyConnection())
            {
                using (SqlCommand sqlCommand = new SqlCommand(databaseOwner + ".pribenix_MicroBlogThreadIDs_GetOfScreen", conn))
                {
                    sqlCommand.CommandType = CommandType.StoredProcedure;
                    sqlCommand.Parameters.Add("@ScreenID", SqlDbType.Int).Value = screenID;

                    List<ScreenItem> screenItems = new List<ScreenItem>();
                    conn.Open();
                    using (SqlDataReader dr = sqlCommand.ExecuteReader(CommandBehavior.CloseConnection))
                    {
                        while (dr.Read())
                        {
                            // A new ScreenItem is built for every row, so each list entry is a
                            // separate object whose fields come from that row's ItemID and
                            // ThreadID columns.
                            ScreenItem screenItem = new ScreenItem();
                            screenItem.ItemID = Convert.ToInt32(dr["ItemID"]);
                            screenItem.ThreadID = Convert.ToInt32(dr["ThreadID"]);
                            screenItems.Add(screenItem);
                        }
                        dr.Close();
                    }
                    conn.Close();
                    return screenItems;
                }
            }
        }

        /// <summary>
        /// Inserts a thread and, on success, writes the new ID and a creation time back onto the
        /// same object, so the caller's instance is updated in place.
        /// </summary>
        public override void CreateThread(MicroBlogThread thread)
        {
            using (SqlConnection conn = GetWritableConnection())
            {
                SqlCommand sqlCommand = new SqlCommand(databaseOwner + ".pribenix_MicroBlogThread_Create", conn);
                sqlCommand.CommandType = CommandType.StoredProcedure;
                // Declared as output only; the procedure is expected to set it to the identity of
                // the inserted row, and no input value is sent.
                sqlCommand.Parameters.Add("@ThreadID", SqlDbType.Int).Direction = ParameterDirection.Output;
                sqlCommand.Parameters.Add("@OriginalThreadID", SqlDbType.Int).Value = thread.OriginalThreadID;
                sqlCommand.Parameters.Add("@ForwardedThreadID", SqlDbType.Int).Value = thread.ForwardedThreadID;
                sqlCommand.Parameters.Add("@OwnerUserID", SqlDbType.Int).Value = thread.OwnerUserID;
                // The size caps are 64 for Author and PostSource, and 4000 for Body and
                // UserDataBody.
                sqlCommand.Parameters.Add("@Author", SqlDbType.NVarChar, 64).Value = thread.Author;
                sqlCommand.Parameters.Add("@Body", SqlDbType.NVarChar, 4000).Value = thread.Body;
                sqlCommand.Parameters.Add("@UserDataBody", SqlDbType.NVarChar, 4000).Value = thread.UserDataBody;
                // AuditingStatus and PostMode are assigned without an int cast, unlike in
                // CreateComment. SqlClient converts the value it is given to the declared
                // SqlDbType.Int.
                sqlCommand.Parameters.Add("@AuditingStatus", SqlDbType.Int).Value = thread.AuditingStatus;
                sqlCommand.Parameters.Add("@PostMode", SqlDbType.Int).Value = thread.PostMode;
                sqlCommand.Parameters.Add("@PostSource", SqlDbType.NVarChar, 64).Value = thread.PostSource;
                sqlCommand.Parameters.Add("@HasPhoto", SqlDbType.Bit).Value = thread.HasPhoto;
                sqlCommand.Parameters.Add("@HasVideo", SqlDbType.Bit).Value = thread.HasVideo;
                sqlCommand.Parameters.Add("@hasMusic", SqlDbType.Bit).Value = thread.HasMusic;

                // The output parameter is populated by ExecuteNonQuery, so it can be read after
                // Close, because the value is held on the SqlParameter object, not on the
                // connection.
                conn.Open();
                sqlCommand.ExecuteNonQuery();
                conn.Close();

                try { //如果此处抛出异常，说明存储过程没有按照预期输出ThreadID。
                    // If the output comes back as DBNull, the unboxing cast throws, the empty
                    // catch swallows it, and ThreadID and DateCreated keep whatever values they
                    // had.
                    thread.ThreadID = (int)sqlCommand.Parameters["@ThreadID"].Value;
                    // The creation time is taken from the application server's local clock at this
                    // moment, not from the database row, so it can differ slightly from the stored
                    // value.
                    thread.DateCreated = DateTime.Now;
                }
                catch
                {

                }
            }
        }

        /// <summary>
        /// Removes one thread by ID through a single procedure call. The procedure decides what
        /// else, if anything, is removed with it.
        /// </summary>
        public override void DeleteThread(int threadID)
        {
            using (SqlConnection conn = GetWritableConnection())
            {
                SqlCommand sqlCommand = new SqlCommand(databaseOwner + ".pribenix_MicroBlogThread_Delete", conn);
                sqlCommand.CommandType = CommandType.StoredProcedure;
                sqlCommand.Parameters.Add("@ThreadID", SqlDbType.Int).Value = threadID;
                conn.Open();
                sqlCommand.ExecuteNonQuery();
                conn.Close();
            }
        }

        /// <summary>
        /// Applies one auditing status to every thread ID in the list, reusing a single command and
        /// connection for all of them.
        /// </summary>
        public override void UpdateThreadAuditingStatuses(List<int> threadIDs, AuditingStatuses auditingStatus)
        {
            using (SqlConnection conn = GetWritableConnection())
            {
                SqlCommand sqlCommand = new SqlCommand(databaseOwner + ".pribenix_MicroBlogThread_UpdateAuditingStatus", conn);
                sqlCommand.CommandType = CommandType.StoredProcedure;
                // Added without a value because each loop iteration assigns it before executing.
                sqlCommand.Parameters.Add("@ThreadID", SqlDbType.Int);
                // The enum is sent as its integer value, so the procedure receives the underlying
                // number of the chosen AuditingStatuses member.
                sqlCommand.Parameters.Add("@AuditingStatus", SqlDbType.Int).Value = (int)auditingStatus;

                conn.Open();
                // No transaction wraps the loop. If one call throws, the threads updated earlier
                // in the list keep their new status and the rest are left unchanged. An empty list
                // opens and closes the connection without calling the procedure.
                foreach (int threadID in threadIDs)
                {
                    sqlCommand.Parameters["@ThreadID"].Value = threadID;
                    sqlCommand.ExecuteNonQuery();
                }
                conn.Close();
            }
        }

        /// <summary>
        /// Sends one statistics update for a user/follow-user pair. The statistic kind is passed as
        /// its enum integer and timeScopes as a plain int, both interpreted by the procedure.
        /// </summary>
        public override void UpdateFollowStatistics(int userID, int followUserID, FollowStatistics statistisc, int timeScopes)
        {
            using (SqlConnection conn = GetWritableConnection())
            {
                SqlCommand sqlCommand = new SqlCommand(databaseOwner + ".pribenix_MicroBlogsFavorite_Statistisc", conn);
                sqlCommand.CommandType = CommandType.StoredProcedure;
                sqlCommand.Parameters.Add("@Statistisc", SqlDbType.Int).Value = (int)statistisc;
                sqlCommand.Parameters.Add("@UserID", SqlDbType.Int).Value = userID;
                sqlCommand.Parameters.Add("@FollowUserID", SqlDbType.Int).Value = followUserID;
                sqlCommand.Parameters.Add("@TimeScopes", SqlDbType.Int).Value = timeScopes;
                conn.Open();
                sqlCommand.ExecuteNonQuery();
                conn.Close();
            }
        }

        /// <summary>
        /// Adds a favorite by calling the shared create/delete procedure with the Create action
        /// value; DeleteFavorite calls the same procedure with Delete.
        /// </summary>
        public override void CreateFavorite(int userID, int threadID)
        {
            using (SqlConnection conn = GetWritableConnection())
            {
                SqlCommand sqlCommand = new SqlCommand(databaseOwner + ".pribenix_MicroBlogFavorite_CreateDelete", conn);
                sqlCommand.CommandType = CommandType.StoredProcedure;
                // @Action selects the branch inside the procedure, so the integer values of
                // DataProviderAction must match what the procedure expects.
                sqlCommand.Parameters.Add("@Action", SqlDbType.Int).Value = (int)DataProviderAction.Create;
                sqlCommand.Parameters.Add("@UserID", SqlDbType.Int).Value = userID;
                sqlCommand.Parameters.Add("@ThreadID", SqlDbType.Int).Value = threadID;
                conn.Open();
                sqlCommand.ExecuteNonQuery();
                conn.Close();
            }
        }

        public override void DeleteFavorite(int userID, int threadID)
        {
            using (SqlConnection conn = GetWritableConnection())
            {
                SqlCommand sqlCommand = new SqlCommand(databaseOwner + ".pribenix_MicroBlogFavorite_CreateDelete", conn);
                sqlCommand.CommandType = CommandType.StoredProcedure;
                sqlCommand.Parameters.Add("@Action", SqlDbType.Int).Value = (int)DataProviderAction.Delete;
                sqlCommand.Parameters.Add("@UserID", SqlDbType.Int).Value = userID;
                sqlCommand.Parameters.Add("@ThreadID", SqlDbType.Int).Value = threadID;
                conn.Open();
                sqlCommand.ExecuteNonQuery();
                conn.Close();
            }
        }

        /// <summary>
        /// Returns the thread built from the first row by PopulateMicroBlogThreadFromIDataReader,
        /// or null when the procedure returns no row.
        /// </summary>
        public override MicroBlogThread GetThread(int threadID)
        {
            using (SqlConnection conn = GetReadOnlyConnection())
            {
                SqlCommand sqlCommand = new SqlCommand(databaseOwner + ".pribenix_MicroBlogThread_Get", conn);
                sqlCommand.CommandType = CommandType.StoredProcedure;
                sqlCommand.Parameters.Add("@ThreadID", SqlDbType.Int).Value = threadID;
                MicroBlogThread microBlogThread = null;
                conn.Open();
                using (SqlDataReader dr = sqlCommand.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    if (dr.Read())
                    {
                        microBlogThread = PopulateMicroBlogThreadFromIDataReader(dr);
                    }
                    dr.Close();
                }
                sqlCommand.Dispose();
                conn.Close();
                return microBlogThread;
            }
        }

        /// <summary>
        /// Admin search over threads, returning one page of thread IDs newest first, together with
        /// the total match count. Every filter argument is optional: a non-positive userID, a null
        /// status, or empty strings leave the corresponding condition out.
        /// </summary>
        public override BlockPagingID GetThreadIDsForAdmin(int userID, AuditingStatusesForDisplay? auditingStatusForDisplay, string bodyKeywords, string author, int maxRecords, int pageSize, int pageIndex)
        {
            // Admin listings read from the writable database, so just-moderated threads show their
            // current status.
            using (SqlConnection conn = GetWritableConnection())
            {
                using (SqlCommand sqlCommand = new SqlCommand(databaseOwner + ".pribenix_Common_GetPagingRecords", conn))
                {
                    sqlCommand.CommandType = CommandType.StoredProcedure;

                    // This FROM clause never gains joins, so a plain string is enough here instead
                    // of a StringBuilder.
                    string fromClause = string.Format("{0}.pribenix_MicroBlogThreads T with (nolock)", databaseOwner);
                    StringBuilder whereClause = new StringBuilder();

                    // Every condition fragment begins with " and ", so they can be appended in any
                    // combination; the leading " and " is stripped once at the end.
                    if (userID > 0) whereClause.AppendFormat(" and T.OwnerUserID = {0} ", userID);
                    // Four display values match the status exactly, using the display enum's
                    // integer as the status value. The two "Ex" values instead select every status
                    // greater than their integer. Any other display value adds no condition.
                    if (auditingStatusForDisplay != null)
                    {
                        switch (auditingStatusForDisplay)
                        {
                            case AuditingStatusesForDisplay.AllowedOnly:
                            case AuditingStatusesForDisplay.AllAllowed:
                            case AuditingStatusesForDisplay.DeletedOnly:
                            case AuditingStatusesForDisplay.AllDeleted:
                                whereClause.AppendFormat(" and T.AuditingStatus={0} ", (int)auditingStatusForDisplay);
                                break;
                            case AuditingStatusesForDisplay.AllPendingEx:
                            case AuditingStatusesForDisplay.AllAllowedEx:
                                whereClause.AppendFormat(" and T.AuditingStatus > {0} ", (int)auditingStatusForDisplay);
                                break;
                        }
                    }

                    // A prefix match, since the literal is followed by % only: keyword "abc"
                    // becomes " and T.Body like 'abc%' ", finding bodies that start with abc. The
                    // comment and topic searches below match anywhere in the text instead.
                    if (!string.IsNullOrEmpty(bodyKeywords)) whereClause.AppendFormat(" and T.Body like '{0}%' ", EscapeSqlStringLiteral(bodyKeywords));
                    if (!string.IsNullOrEmpty(author)) whereClause.AppendFormat(" and T.Author like '{0}%' ", EscapeSqlStringLiteral(author));
                    // Removing the first five characters strips the leading " and " of the first
                    // fragment. For example, " and T.OwnerUserID = 7 " becomes "T.OwnerUserID = 7
                    // ". An empty builder is left as is, meaning no filter.
                    if (whereClause.Length > 0) whereClause.Remove(0, 5);

                    // Callers pass a 1-based page number, while the procedure takes it 0-based:
                    // page 1 becomes 0 and page 3 becomes 2.
                    sqlCommand.Parameters.Add("@PageIndex", SqlDbType.Int).Value = pageIndex - 1;
                    sqlCommand.Parameters.Add("@PageSize", SqlDbType.Int).Value = pageSize;
                    sqlCommand.Parameters.Add("@FromClause", SqlDbType.VarChar, 1024).Value = fromClause;
                    sqlCommand.Parameters.Add("@SelectFields", SqlDbType.VarChar, 512).Value = "T.ThreadID";
                    sqlCommand.Parameters.Add("@WhereClause", SqlDbType.NVarChar, 4000).Value = whereClause.ToString();
                    // T.ThreadID serves as both the selected field and the sort field, so newer
                    // threads, with larger IDs, come first when sorted descending.
                    sqlCommand.Parameters.Add("@SortField", SqlDbType.VarChar, 256).Value = "T.ThreadID";
                    sqlCommand.Parameters.Add("@SortFieldIsDesc", SqlDbType.Bit).Value = true;
                    sqlCommand.Parameters.Add("@ReturnRecordCount", SqlDbType.Bit).Value = true;
                    // @MaxRecords is sent alongside the page size, and the procedure applies it;
                    // the limit itself is not enforced in this code.
                    sqlCommand.Parameters.Add("@MaxRecords", SqlDbType.Int).Value = maxRecords;
                    // Two outputs come back from the paging procedure: the total number of
                    // matching rows, and a flag saying the rows were returned in the opposite
                    // order.
                    sqlCommand.Parameters.Add("@TotalRecords", SqlDbType.Int).Direction = ParameterDirection.Output;
                    sqlCommand.Parameters.Add("@ReverseOrder", SqlDbType.Bit).Direction = ParameterDirection.Output;

                    List<int> threadIDs = new List<int>();
                    conn.Open();
                    using (SqlDataReader dr = sqlCommand.ExecuteReader(CommandBehavior.CloseConnection))
                    {
                        while (dr.Read())
                        {
                            threadIDs.Add(Convert.ToInt32(dr["ThreadID"]));
                        }
                        dr.Close();
                    }
                    // SqlClient fills output parameters only after the reader has been closed, so
                    // these reads must come after the using block around the reader.
                    int totalRecords = Convert.ToInt32(sqlCommand.Parameters["@TotalRecords"].Value);
                    bool reverse = Convert.ToBoolean(sqlCommand.Parameters["@ReverseOrder"].Value);
                    conn.Close();

                    // When the procedure reports reverse order, the list is reversed in memory so
                    // that the returned IDs follow the requested descending sort.
                    if (reverse) threadIDs.Reverse();
                    // The two-argument BlockPagingID constructor carries the total so that callers
                    // can work out the number of pages.
                    BlockPagingID pagingID = new BlockPagingID(threadIDs, totalRecords);
                    return pagingID;
                }
            }
        }

        /// <summary>
        /// Returns one page of a user's timeline thread IDs, newest first. The results can be
        /// optionally narrowed by media type, or by follow category through joins on the follow
        /// tables.
        /// </summary>
        public override BlockPagingID GetThreadIDsiOfTimeLine(int userID, MicroBlogTypes? type, int? categoryID, bool readFromWriteDB, int maxRecords, int pageSize, int pageIndex)
        {
           // As in GetUserData, the flag chooses the writable database so that a freshly posted
           // thread appears in its author's timeline.
           using (SqlConnection conn = readFromWriteDB ? GetWritableConnection() : GetReadOnlyConnection())
            {
                using (SqlCommand sqlCommand = new SqlCommand(databaseOwner + ".pribenix_Common_GetPagingRecords", conn))
                {
                    sqlCommand.CommandType = CommandType.StoredProcedure;

                    StringBuilder fromClause = new StringBuilder();
                    StringBuilder whereClause = new StringBuilder();

                    fromClause.AppendFormat("{0}.pribenix_MicroBlogTimeLines T with (nolock)", databaseOwner);
                    // The user condition is always added, so the WHERE text is never empty in this
                    // method.
                    whereClause.AppendFormat(" and T.UserID = {0} ", userID);

                    // Photo, Video and Music each require the matching flag column to be 1.
                    // Original keeps rows whose OriginalThreadID is zero or negative. Any other
                    // type value adds nothing.
                    if (type != null)
                        switch (type)
                        {
                            case MicroBlogTypes.Photo:
                                whereClause.AppendFormat(" and T.HasPhoto = 1 ");
                                break;
                            case MicroBlogTypes.Video:
                                whereClause.AppendFormat(" and T.HasVideo = 1 ");
                                break;
                            case MicroBlogTypes.Music:
                                whereClause.AppendFormat(" and T.HasMusic = 1 ");
                                break;
                            case MicroBlogTypes.Original:
                                whereClause.AppendFormat(" and T.OriginalThreadID <= 0 ");
                                break;
                        }

                    // A null category means no join at all. A positive category keeps timeline
                    // rows whose followed account sits in that category for this user, and a zero
                    // or negative value keeps those whose follow is in no category.
                    if (categoryID != null)
                    {
                        if (categoryID.Value > 0)
                        {
                            // The follows table links the timeline's FollowUserID to a follow row,
                            // and the category table links that follow to its categories. The
                            // inner joins drop timeline rows with no matching follow or category.
                            fromClause.AppendFormat(" inner join {0}.pribenix_MicroBlogFollows MF with (nolock) on T.FollowUserID = MF.ItemID inner join {0}.pribenix_MicroBlogFollowsInUserCategories FIC with (nolock) on MF.FollowID = FIC.ItemID ", databaseOwner);
                            // The same {0} argument is used both in the fixed user condition and
                            // in MF.UserID, so the follow must belong to the timeline's owner.
                            whereClause.AppendFormat(" and MF.UserID = {0} and FIC.CategoryID = {1} ", userID, categoryID.Value);
                        }
                        else
                        {
                            // The left join keeps follows without a category row, and the "is
                            // null" condition below keeps only those uncategorized follows.
                            fromClause.AppendFormat(" inner join {0}.pribenix_MicroBlogFollows MF with (nolock) on T.FollowUserID = MF.ItemID left join {0}.pribenix_MicroBlogFollowsInUserCategories FIC with (nolock) on MF.FollowID = FIC.ItemID ", databaseOwner);
                            whereClause.AppendFormat(" and MF.UserID = {0} and FIC.CategoryID is null ", userID);
                        }
                    }

                    // This always strips the " and " added by the user condition, since that
                    // condition comes first.
                    if (whereClause.Length > 0) whereClause.Remove(0, 5);

                    sqlCommand.Parameters.Add("@PageIndex", SqlDbType.Int).Value = pageIndex - 1;
                    sqlCommand.Parameters.Add("@PageSize", SqlDbType.Int).Value = pageSize;
                    sqlCommand.Parameters.Add("@FromClause", SqlDbType.VarChar, 1024).Value = fromClause.ToString();
                    sqlCommand.Parameters.Add("@SelectFields", SqlDbType.VarChar, 512).Value = "T.ThreadID";
                    sqlCommand.Parameters.Add("@WhereClause", SqlDbType.NVarChar, 4000).Value = whereClause.ToString();
                    sqlCommand.Parameters.Add("@SortField", SqlDbType.VarChar, 256).Value = "T.ThreadID";
                    sqlCommand.Parameters.Add("@SortFieldIsDesc", SqlDbType.Bit).Value = true;
                    sqlCommand.Parameters.Add("@ReturnRecordCount", SqlDbType.Bit).Value = true;
                    sqlCommand.Parameters.Add("@MaxRecords", SqlDbType.Int).Value = maxRecords;
                    sqlCommand.Parameters.Add("@TotalRecords", SqlDbType.Int).Direction = ParameterDirection.Output;
                    sqlCommand.Parameters.Add("@ReverseOrder", SqlDbType.Bit).Direction = ParameterDirection.Output;

                    List<int> threadIDs = new List<int>();
                    conn.Open();
                    using (SqlDataReader dr = sqlCommand.ExecuteReader(CommandBehavior.CloseConnection))
                    {
                        while (dr.Read())
                        {
                            threadIDs.Add(Convert.ToInt32(dr["ThreadID"]));
                        }
                        dr.Close();
                    }
                    int totalRecords = Convert.ToInt32(sqlCommand.Parameters["@TotalRecords"].Value);
                    bool reverse = Convert.ToBoolean(sqlCommand.Parameters["@ReverseOrder"].Value);
                    conn.Close();

                    if (reverse) threadIDs.Reverse();
                    BlockPagingID pagingID = new BlockPagingID(threadIDs, totalRecords);
                    return pagingID;
                }
            }
        }

        /// <summary>
        /// Returns one page of thread IDs, newest first, optionally limited to one owner, one media
        /// type and one auditing display state. The readFromWriteDB flag selects the database in
        /// the same way as in the timeline query.
        /// </summary>
        public override BlockPagingID GetThreadIDs(int userID, MicroBlogTypes? type, AuditingStatusesForDisplay? auditingStatusesForDisplay, bool readFromWriteDB, int maxRecords, int pageSize, int pageIndex)
        {
            using (SqlConnection conn = readFromWriteDB ? GetWritableConnection() : GetReadOnlyConnection())
            {
                using (SqlCommand sqlCommand = new SqlCommand(databaseOwner + ".pribenix_Common_GetPagingRecords", conn))
                {
                    sqlCommand.CommandType = CommandType.StoredProcedure;

                    StringBuilder fromClause = new StringBuilder();
                    StringBuilder whereClause = new StringBuilder();

                    fromClause.AppendFormat("{0}.pribenix_MicroBlogThreads T with (nolock)", databaseOwner);
                    // A userID of zero or below adds no owner condition, so threads of all users
                    // are listed.
                    if (userID > 0) whereClause.AppendFormat(" and T.OwnerUserID = {0} ", userID);
                        
                    if (type != null) 
                        switch (type)
                        {
                            case MicroBlogTypes.Photo:
                                    whereClause.AppendFormat(" and T.HasPhoto = 1 ");
                                    break;
                            case MicroBlogTypes.Video:
                                    whereClause.AppendFormat(" and T.HasVideo = 1 ");
                                    break;
                            case MicroBlogTypes.Music:
                                     whereClause.AppendFormat(" and T.HasMusic = 1 ");
                                    break;
                            case MicroBlogTypes.Original:
                                    whereClause.AppendFormat(" and T.OriginalThreadID <= 0 ");
                                    break;
                        }

                    // Both halves of this test check the same value; the switch runs only when a
                    // display state was supplied.
                    if (auditingStatusesForDisplay != null && auditingStatusesForDisplay != null)
                    {
                        switch (auditingStatusesForDisplay.Value)
                        {
                            case AuditingStatusesForDisplay.AllowedOnly:
                            case AuditingStatusesForDisplay.AllAllowed:
                            case AuditingStatusesForDisplay.DeletedOnly:
                            case AuditingStatusesForDisplay.AllDeleted:
                                // The Value property is cast here, which sends the same integer as
                                // casting the nullable directly in the other methods.
                                whereClause.AppendFormat(" and T.AuditingStatus={0} ", (int)auditingStatusesForDisplay.Value);
                                break;
                            case AuditingStatusesForDisplay.AllPendingEx:
                            case AuditingStatusesForDisplay.AllAllowedEx:
                                whereClause.AppendFormat(" and T.AuditingStatus > {0} ", (int)auditingStatusesForDisplay.Value);
                                break;
                        }
                    }

                    // If no filter was added, the WHERE text stays empty and every thread in the
                    // table is paged.
                    if (whereClause.Length > 0) whereClause.Remove(0, 5);

                    sqlCommand.Parameters.Add("@PageIndex", SqlDbType.Int).Value = pageIndex - 1;
                    sqlCommand.Parameters.Add("@PageSize", SqlDbType.Int).Value = pageSize;
                    sqlCommand.Parameters.Add("@FromClause", SqlDbType.VarChar, 1024).Value = fromClause.ToString();
                    sqlCommand.Parameters.Add("@SelectFields", SqlDbType.VarChar, 512).Value = "T.ThreadID";
                    sqlCommand.Parameters.Add("@WhereClause", SqlDbType.NVarChar, 4000).Value = whereClause.ToString();
                    sqlCommand.Parameters.Add("@SortField", SqlDbType.VarChar, 256).Value = "T.ThreadID";
                    sqlCommand.Parameters.Add("@SortFieldIsDesc", SqlDbType.Bit).Value = true;
                    sqlCommand.Parameters.Add("@ReturnRecordCount", SqlDbType.Bit).Value = true;
                    sqlCommand.Parameters.Add("@MaxRecords", SqlDbType.Int).Value = maxRecords;
                    sqlCommand.Parameters.Add("@TotalRecords", SqlDbType.Int).Direction = ParameterDirection.Output;
                    sqlCommand.Parameters.Add("@ReverseOrder", SqlDbType.Bit).Direction = ParameterDirection.Output;

                    List<int> threadIDs = new List<int>();
                    conn.Open();
                    using (SqlDataReader dr = sqlCommand.ExecuteReader(CommandBehavior.CloseConnection))
                    {
                        while (dr.Read())
                        {
                            threadIDs.Add(Convert.ToInt32(dr["ThreadID"]));
                        }
                        dr.Close();
                    }
                    int totalRecords = Convert.ToInt32(sqlCommand.Parameters["@TotalRecords"].Value);
                    bool reverse = Convert.ToBoolean(sqlCommand.Parameters["@ReverseOrder"].Value);
                    conn.Close();

                    if (reverse) threadIDs.Reverse();
                    BlockPagingID pagingID = new BlockPagingID(threadIDs, totalRecords);
                    return pagingID;
                }
            }
        }

        /// <summary>
        /// Returns one page of the thread IDs in which the user is referred to, newest first,
        /// through the join to the refer-users table. An auditing display state can narrow the
        /// result.
        /// </summary>
        public override BlockPagingID GetReferUserThreadIDs(int userID, AuditingStatusesForDisplay? auditingStatusesForDisplay, int maxRecords, int pageSize, int pageIndex)
        {
            using (SqlConnection conn = GetReadOnlyConnection())
            {
                using (SqlCommand sqlCommand = new SqlCommand(databaseOwner + ".pribenix_Common_GetPagingRecords", conn))
                {
                    sqlCommand.CommandType = CommandType.StoredProcedure;

                    StringBuilder fromClause = new StringBuilder();
                    StringBuilder whereClause = new StringBuilder();

                    fromClause.AppendFormat("{0}.pribenix_MicroBlogThreads T with (nolock)", databaseOwner);
                    // The inner join keeps only threads with at least one refer row; a thread that
                    // refers to the same user twice would appear twice.
                    fromClause.AppendFormat(" inner join {0}.pribenix_MicroBlogThreadsReferUsers R with (nolock) on T.ThreadID = R.ThreadID ", databaseOwner);
                    // The user condition is always present, so the final strip always removes this
                    // fragment's " and ".
                    whereClause.AppendFormat(" and R.UserID = {0} ", userID);

                    if (auditingStatusesForDisplay != null && auditingStatusesForDisplay != null)
                    {
                        switch (auditingStatusesForDisplay.Value)
                        {
                            case AuditingStatusesForDisplay.AllowedOnly:
                            case AuditingStatusesForDisplay.AllAllowed:
                            case AuditingStatusesForDisplay.DeletedOnly:
                            case AuditingStatusesForDisplay.AllDeleted:
                                whereClause.AppendFormat(" and T.AuditingStatus={0} ", (int)auditingStatusesForDisplay.Value);
                                break;
                            case AuditingStatusesForDisplay.AllPendingEx:
                            case AuditingStatusesForDisplay.AllAllowedEx:
                                whereClause.AppendFormat(" and T.AuditingStatus > {0} ", (int)auditingStatusesForDisplay.Value);
                                break;
                        }
                    }

                    if (whereClause.Length > 0) whereClause.Remove(0, 5);

                    sqlCommand.Parameters.Add("@PageIndex", SqlDbType.Int).Value = pageIndex - 1;
                    sqlCommand.Parameters.Add("@PageSize", SqlDbType.Int).Value = pageSize;
                    sqlCommand.Parameters.Add("@FromClause", SqlDbType.VarChar, 1024).Value = fromClause.ToString();
                    sqlCommand.Parameters.Add("@SelectFields", SqlDbType.VarChar, 512).Value = "T.ThreadID";
                    sqlCommand.Parameters.Add("@WhereClause", SqlDbType.NVarChar, 4000).Value = whereClause.ToString();
                    sqlCommand.Parameters.Add("@SortField", SqlDbType.VarChar, 256).Value = "T.ThreadID";
                    sqlCommand.Parameters.Add("@SortFieldIsDesc", SqlDbType.Bit).Value = true;
                    sqlCommand.Parameters.Add("@ReturnRecordCount", SqlDbType.Bit).Value = true;
                    sqlCommand.Parameters.Add("@MaxRecords", SqlDbType.Int).Value = maxRecords;
                    sqlCommand.Parameters.Add("@TotalRecords", SqlDbType.Int).Direction = ParameterDirection.Output;
                    sqlCommand.Parameters.Add("@ReverseOrder", SqlDbType.Bit).Direction = ParameterDirection.Output;

                    List<int> threadIDs = new List<int>();
                    conn.Open();
                    using (SqlDataReader dr = sqlCommand.ExecuteReader(CommandBehavior.CloseConnection))
                    {
                        while (dr.Read())
                        {
                            threadIDs.Add(Convert.ToInt32(dr["ThreadID"]));
                        }
                        dr.Close();
                    }
                    int totalRecords = Convert.ToInt32(sqlCommand.Parameters["@TotalRecords"].Value);
                    bool reverse = Convert.ToBoolean(sqlCommand.Parameters["@ReverseOrder"].Value);
                    conn.Close();

                    if (reverse) threadIDs.Reverse();
                    BlockPagingID pagingID = new BlockPagingID(threadIDs, totalRecords);
                    return pagingID;
                }
            }
        }

        /// <summary>
        /// Returns up to maxRecords thread IDs ranked by reply count, forwarded count or recency,
        /// optionally limited to a recent date window and an auditing display state. No total count
        /// is fetched.
        /// </summary>
        public override BlockPagingID GetThreadIDsSortBy(MicroBlogThreadSortBy sortBy, int? dateScopes, AuditingStatusesForDisplay? auditingStatusForDisplay, int maxRecords)
        {
            using (SqlConnection conn = GetReadOnlyConnection())
            {
                SqlCommand sqlCommand = new SqlCommand(databaseOwner + ".pribenix_Common_GetPagingRecordsWithNotIn", conn);
                sqlCommand.CommandType = CommandType.StoredProcedure;
                StringBuilder fromClause = new StringBuilder();
                StringBuilder whereClause = new StringBuilder();

                fromClause.AppendFormat("{0}.pribenix_MicroBlogThreads T with (nolock)", databaseOwner);
                // The window runs from midnight dateScopes days ago to midnight tomorrow, both
                // inclusive; for example, dateScopes 7 covers the last seven days plus all of
                // today. A null or non-positive dateScopes adds no date condition, and the dates
                // are written as quoted text in the local date format.
                if (dateScopes != null && dateScopes.Value > 0) whereClause.AppendFormat(" and (T.DateCreated >= '{0}' and T.DateCreated <= '{1}') ", DateTime.Now.AddDays(-1 * dateScopes.Value).Date, DateTime.Now.AddDays(1).Date);
                if (auditingStatusForDisplay != null)
                    switch (auditingStatusForDisplay)
                    {
                        case AuditingStatusesForDisplay.AllowedOnly:
                        case AuditingStatusesForDisplay.AllAllowed:
                        case AuditingStatusesForDisplay.DeletedOnly:
                        case AuditingStatusesForDisplay.AllDeleted:
                            // Exact-match cases send the status integer, while the two "Ex" cases
                            // below send a greater-than comparison, the same mapping as in the
                            // other listings.
                            whereClause.AppendFormat(" and T.AuditingStatus={0} ", (int)auditingStatusForDisplay.Value);
                            break;
                        case AuditingStatusesForDisplay.AllPendingEx:
                        case AuditingStatusesForDisplay.AllAllowedEx:
                            whereClause.AppendFormat(" and T.AuditingStatus>{0} ", (int)auditingStatusForDisplay);
                            break;
                    }
                string orderByClause;
                // Names are used as written: ReplayCount sorts on the ReplyCount column.
                switch (sortBy)
                {
                    case MicroBlogThreadSortBy.ReplayCount:
                        orderByClause = " T.ReplyCount desc ";
                        break;
                    case MicroBlogThreadSortBy.ForwardedCount:
                        orderByClause = " T.ForwardedCount desc ";
                        break;
                    // Unlisted sort values fall back to newest first, by thread ID.
                    default:
                        orderByClause = " T.ThreadID desc ";
                        break;
                }
              
                if (whereClause.Length > 0) whereClause.Remove(0, 5);
                // As in GetUserIDs, page 0 sized maxRecords returns only the top maxRecords rows
                // of the ranking.
                sqlCommand.Parameters.Add("@PageIndex", SqlDbType.Int).Value = 0;
                sqlCommand.Parameters.Add("@PageSize", SqlDbType.Int).Value = maxRecords;
                sqlCommand.Parameters.Add("@FromClause", SqlDbType.VarChar, 1024).Value = fromClause.ToString();
                sqlCommand.Parameters.Add("@SelectFields", SqlDbType.VarChar, 512).Value = "T.ThreadID";
                sqlCommand.Parameters.Add("@WhereClause", SqlDbType.NVarChar, 4000).Value = whereClause.ToString();
                sqlCommand.Parameters.Add("@OrderByClause", SqlDbType.VarChar, 256).Value = orderByClause;
                sqlCommand.Parameters.Add("@UniqueField", SqlDbType.VarChar, 512).Value = "T.ThreadID";
                sqlCommand.Parameters.Add("@ReturnRecordCount", SqlDbType.Bit).Value = false;
                sqlCommand.Parameters.Add("@MaxRecords", SqlDbType.Int).Value = maxRecords;
                sqlCommand.Parameters.Add("@TotalRecords", SqlDbType.Int).Direction = ParameterDirection.Output;

                List<int> keys = new List<int>();
                conn.Open();
                using (SqlDataReader dr = sqlCommand.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    while (dr.Read())
                    {
                        keys.Add(Convert.ToInt32(dr["ThreadID"]));
                    }
                    dr.Close();
                }
                conn.Close();
                // No total is attached, since @ReturnRecordCount was false and the output was
                // never read.
                BlockPagingID pagingID = new BlockPagingID(keys);
                return pagingID;
            }
        }

        /// <summary>
        /// Returns, for the user, the IDs taken from the ForwardedThreadID column of the
        /// procedure's rows, meaning the threads this user has forwarded. The list is empty, never
        /// null, when there are none.
        /// </summary>
        public override List<int> GetAllForwardThreadIDs(int userID)
        {
            using (SqlConnection conn = GetReadOnlyConnection())
            {
                using (SqlCommand sqlCommand = new SqlCommand(databaseOwner + ".pribenix_MicroBlogForwardedThreadIDs_Get", conn))
                {
                    sqlCommand.CommandType = CommandType.StoredProcedure;
                    sqlCommand.Parameters.Add("@UserID", SqlDbType.Int).Value = userID;

                    List<int> threadIDs = new List<int>();
                    conn.Open();
                    using (SqlDataReader dr = sqlCommand.ExecuteReader(CommandBehavior.CloseConnection))
                    {
                        while (dr.Read())
                        {
                            // The column read is ForwardedThreadID, not ThreadID, so the
                            // procedure's result shape differs from the favorites procedure.
                            threadIDs.Add(Convert.ToInt32(dr["ForwardedThreadID"]));
                        }
                        dr.Close();
                    }
                    conn.Close();
                    return threadIDs;
                }
            }
        }

        /// <summary>
        /// Returns one page of a user's favorite thread IDs, newest favorite thread first, with the
        /// total count and an optional auditing filter on the favorited threads.
        /// </summary>
        public override BlockPagingID GetFavoriteThreadIDsOfUser(int userID, AuditingStatusesForDisplay? auditingStatusForDisplay, int maxRecords, int pageSize, int pageIndex)
        {
            using (SqlConnection conn = GetReadOnlyConnection())
            {
                using (SqlCommand sqlCommand = new SqlCommand(databaseOwner + ".pribenix_Common_GetPagingRecords", conn))
                {
                    sqlCommand.CommandType = CommandType.StoredProcedure;

                    StringBuilder fromClause = new StringBuilder();
                    StringBuilder whereClause = new StringBuilder();

                    fromClause.AppendFormat(" {0}.pribenix_MicroBlogsFavorites F with (nolock) ", databaseOwner);
                    // The thread join and the user condition are added only for a positive userID.
                    // Otherwise the favorites table is paged on its own.
                    if (userID > 0)
                    {
                        fromClause.AppendFormat(" inner join {0}.pribenix_MicroBlogThreads T with (nolock) on F.ThreadID = T.ThreadID ", databaseOwner);
                        whereClause.AppendFormat(" and F.userID = {0} ", userID);
                    }
                    if (auditingStatusForDisplay != null && auditingStatusForDisplay != null)
                    {
                        switch (auditingStatusForDisplay.Value)
                        {
                            case AuditingStatusesForDisplay.AllowedOnly:
                            case AuditingStatusesForDisplay.AllAllowed:
                            case AuditingStatusesForDisplay.DeletedOnly:
                            case AuditingStatusesForDisplay.AllDeleted:
                                // These conditions refer to alias T, which exists only when the
                                // join above was added.
                                whereClause.AppendFormat(" and T.AuditingStatus = {0} ", (int)auditingStatusForDisplay.Value);
                                break;
                            case AuditingStatusesForDisplay.AllPendingEx:
                            case AuditingStatusesForDisplay.AllAllowedEx:
                                whereClause.AppendFormat(" and T.AuditingStatus > {0} ", (int)auditingStatusForDisplay.Value);
                                break;
                        }
                    }
                    if (whereClause.Length > 0) whereClause.Remove(0, 5);

                    sqlCommand.Parameters.Add("@PageIndex", SqlDbType.Int).Value = pageIndex - 1;
                    sqlCommand.Parameters.Add("@PageSize", SqlDbType.Int).Value = pageSize;
                    sqlCommand.Parameters.Add("@FromClause", SqlDbType.VarChar, 1024).Value = fromClause.ToString();
                    // The favorites alias F provides the selected and sorted key; the reader then
                    // reads it by its bare column name, ThreadID.
                    sqlCommand.Parameters.Add("@SelectFields", SqlDbType.VarChar, 512).Value = "F.ThreadID";
                    sqlCommand.Parameters.Add("@WhereClause", SqlDbType.NVarChar, 4000).Value = whereClause.ToString();
                    sqlCommand.Parameters.Add("@SortField", SqlDbType.VarChar, 256).Value = "F.ThreadID";
                    sqlCommand.Parameters.Add("@SortFieldIsDesc", SqlDbType.Bit).Value = true;
                    sqlCommand.Parameters.Add("@ReturnRecordCount", SqlDbType.Bit).Value = true;
                    sqlCommand.Parameters.Add("@MaxRecords", SqlDbType.Int).Value = maxRecords;
                    sqlCommand.Parameters.Add("@TotalRecords", SqlDbType.Int).Direction = ParameterDirection.Output;
                    sqlCommand.Parameters.Add("@ReverseOrder", SqlDbType.Bit).Direction = ParameterDirection.Output;

                    List<int> keys = new List<int>();
                    conn.Open();
                    using (SqlDataReader dr = sqlCommand.ExecuteReader(CommandBehavior.CloseConnection))
                    {
                        while (dr.Read())
                        {
                            keys.Add(Convert.ToInt32(dr["ThreadID"]));
                        }
                        dr.Close();
                    }
                    int totalRecords = Convert.ToInt32(sqlCommand.Parameters["@TotalRecords"].Value);
                    bool reverse = Convert.ToBoolean(sqlCommand.Parameters["@ReverseOrder"].Value);
                    conn.Close();

                    if (reverse) keys.Reverse();
                    BlockPagingID pagingID = new BlockPagingID(keys, totalRecords);
                    return pagingID;
                }
            }
        }


        /// <summary>
        /// Records that the user is referred to in the thread, through one insert procedure. The
        /// parameter order is user ID first, then thread ID, while the procedure parameters are
        /// named.
        /// </summary>
        public override void CreateThreadReferUser(int userID, int threaID)
        {
            using (SqlConnection conn = GetWritableConnection())
            {
                SqlCommand sqlCommand = new SqlCommand(databaseOwner + ".pribenix_MicroBlogThreadReferUser_Create", conn);
                sqlCommand.CommandType = CommandType.StoredProcedure;
                sqlCommand.Parameters.Add("@ThreadID", SqlDbType.Int).Value = threaID;
                sqlCommand.Parameters.Add("@UserID", SqlDbType.Int).Value = userID;
                conn.Open();
                sqlCommand.ExecuteNonQuery();
                conn.Close();
            }
        }

        /// <summary>
        /// Inserts a comment and, on success, writes the generated CommentID and a local creation
        /// time back onto the object.
        /// </summary>
        public override void CreateComment(MicroBlogComment comment)
        {
            using (SqlConnection conn = GetWritableConnection())
            {
                SqlCommand sqlCommand = new SqlCommand(databaseOwner + ".pribenix_MicroBlogComment_Create", conn);
                sqlCommand.CommandType = CommandType.StoredProcedure;
                // Output only: the procedure supplies the new comment's identity.
                sqlCommand.Parameters.Add("@CommentID", SqlDbType.Int).Direction = ParameterDirection.Output;
                sqlCommand.Parameters.Add("@ThreadID", SqlDbType.Int).Value = comment.ThreadID;
                sqlCommand.Parameters.Add("@PanretID", SqlDbType.Int).Value = comment.ParentID;
                sqlCommand.Parameters.Add("@OwnerUserID", SqlDbType.Int).Value = comment.OwnerUserID;
                sqlCommand.Parameters.Add("@UserID", SqlDbType.Int).Value = comment.UserID;
                sqlCommand.Parameters.Add("@Author", SqlDbType.NVarChar, 64).Value = comment.Author;
                // Body is capped at 1024 here, a quarter of the 4000 allowed for a thread body.
                sqlCommand.Parameters.Add("@Body", SqlDbType.NVarChar, 1024).Value = comment.Body;
                sqlCommand.Parameters.Add("@AuditingStatus", SqlDbType.Int).Value = (int)comment.AuditingStatus;
                sqlCommand.Parameters.Add("@PostMode", SqlDbType.Int).Value = (int)comment.PostMode;
                sqlCommand.Parameters.Add("@PostSource", SqlDbType.NVarChar, 64).Value = comment.PostSource;
                conn.Open();
                sqlCommand.ExecuteNonQuery();
                // The command is disposed before the output parameter is read below; the value is
                // still read from the same command object.
                sqlCommand.Dispose();
                conn.Close();

                try
                {
                    // A DBNull output makes the cast throw, and the empty catch leaves CommentID
                    // and DateCreated unchanged.
                    comment.CommentID = (int)sqlCommand.Parameters["@CommentID"].Value;
                    comment.DateCreated = DateTime.Now;
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Removes a single comment by ID through one procedure call.
        /// </summary>
        public override void DeleteComment(int commentID)
        {
            using (SqlConnection conn = GetWritableConnection())
            {
                SqlCommand sqlCommand = new SqlCommand(databaseOwner + ".pribenix_MicroBlogComment_Delete", conn);
                sqlCommand.CommandType = CommandType.StoredProcedure;
                sqlCommand.Parameters.Add("@CommentID", SqlDbType.Int).Value = commentID;
                conn.Open();
                sqlCommand.ExecuteNonQuery();
                sqlCommand.Dispose();
                conn.Close();
            }
        }

        /// <summary>
        /// Sets one auditing status on each listed comment, one procedure call per ID over a shared
        /// connection. A failure partway through leaves the earlier comments updated, and an empty
        /// list makes no calls.
        /// </summary>
        public override void UpdateCommentAuditingStatuses(List<int> commentIDs, AuditingStatuses auditingStatus)
        {
            using (SqlConnection conn = GetWritableConnection())
            {
                SqlCommand sqlCommand = new SqlCommand(databaseOwner + ".pribenix_MicroBlogComment_UpdateAuditingStatus", conn);
                sqlCommand.CommandType = CommandType.StoredProcedure;
                sqlCommand.Parameters.Add("@CommentID", SqlDbType.Int);
                sqlCommand.Parameters.Add("@AuditingStatus", SqlDbType.Int).Value = (int)auditingStatus;
                conn.Open();
                foreach (int commentID in commentIDs)
                {
                    sqlCommand.Parameters["@CommentID"].Value = commentID;
                    sqlCommand.ExecuteNonQuery();
                }
                conn.Close();
            }
        }

        /// <summary>
        /// Returns the comment mapped from the first row, or null when the procedure finds none.
        /// </summary>
        public override MicroBlogComment GetComment(int commentID)
        {
            using (SqlConnection conn = GetReadOnlyConnection())
            {
                SqlCommand sqlCommand = new SqlCommand(databaseOwner + ".pribenix_MicroBlogComment_Get", conn);
                sqlCommand.CommandType = CommandType.StoredProcedure;
                sqlCommand.Parameters.Add("@CommentID", SqlDbType.Int).Value = commentID;
                MicroBlogComment comment = null;
                conn.Open();
                using (SqlDataReader dr = sqlCommand.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    if (dr.Read())
                    {
                        comment = PopulateMicroBlogCommentFromIDataReader(dr);
                    }
                    dr.Close();
                }
                sqlCommand.Dispose();
                conn.Close();
                return comment;
            }
        }

        /// <summary>
        /// Note the argument order: maxRecords, pageIndex, pageSize, unlike the thread listings.
        /// Returns comment IDs of one thread, newest first, with the total count.
        /// </summary>
        public override BlockPagingID GetCommentIDsOfThread(int threadID, AuditingStatusesForDisplay? auditingStatusForDisplay, int maxRecords,int pageIndex, int pageSize)
        {
            using (SqlConnection conn = GetReadOnlyConnection())
            {
                using (SqlCommand sqlCommand = new SqlCommand(databaseOwner + ".pribenix_Common_GetPagingRecords", conn))
                {
                    sqlCommand.CommandType = CommandType.StoredProcedure;

                    StringBuilder fromClause = new StringBuilder();
                    StringBuilder whereClause = new StringBuilder();

                    fromClause.AppendFormat("{0}.pribenix_MicroBlogComments C with (nolock)", databaseOwner);
                    // The thread condition is always present, so the WHERE text always starts with
                    // the thread filter once its " and " is stripped.
                    whereClause.AppendFormat(" and C.ThreadID = {0} ", threadID);

                    if (auditingStatusForDisplay != null)
                        switch (auditingStatusForDisplay)
                        {
                            case AuditingStatusesForDisplay.AllowedOnly:
                            case AuditingStatusesForDisplay.AllAllowed:
                            case AuditingStatusesForDisplay.DeletedOnly:
                            case AuditingStatusesForDisplay.AllDeleted:
                                // AuditingStatus is left unqualified; it resolves because only the
                                // comments table is in the FROM clause.
                                whereClause.AppendFormat(" and AuditingStatus={0} ", (int)auditingStatusForDisplay.Value);
                                break;
                            case AuditingStatusesForDisplay.AllPendingEx:
                            case AuditingStatusesForDisplay.AllAllowedEx:
                                whereClause.AppendFormat(" and AuditingStatus > {0} ", (int)auditingStatusForDisplay);
                                break;
                        }

                    if (whereClause.Length > 0) whereClause.Remove(0, 5);


                    // Here pageIndex is passed as given, not shifted by one as in the thread
                    // listings, and the page size sent is maxRecords. A caller passing 1 therefore
                    // gets the procedure's page 1.
                    sqlCommand.Parameters.Add("@PageIndex", SqlDbType.Int).Value = pageIndex;
                    sqlCommand.Parameters.Add("@PageSize", SqlDbType.Int).Value = maxRecords;
                    sqlCommand.Parameters.Add("@FromClause", SqlDbType.VarChar, 1024).Value = fromClause.ToString();
                    sqlCommand.Parameters.Add("@SelectFields", SqlDbType.VarChar, 512).Value = "C.CommentID";
                    sqlCommand.Parameters.Add("@WhereClause", SqlDbType.NVarChar, 4000).Value = whereClause.ToString();
                    sqlCommand.Parameters.Add("@SortField", SqlDbType.VarChar, 256).Value = "C.CommentID";
                    sqlCommand.Parameters.Add("@SortFieldIsDesc", SqlDbType.Bit).Value = true;
                    sqlCommand.Parameters.Add("@ReturnRecordCount", SqlDbType.Bit).Value = true;
                    sqlCommand.Parameters.Add("@MaxRecords", SqlDbType.Int).Value = maxRecords;
                    sqlCommand.Parameters.Add("@TotalRecords", SqlDbType.Int).Direction = ParameterDirection.Output;
                    sqlCommand.Parameters.Add("@ReverseOrder", SqlDbType.Bit).Direction = ParameterDirection.Output;

                    List<int> keys = new List<int>();
                    conn.Open();
                    using (SqlDataReader dr = sqlCommand.ExecuteReader(CommandBehavior.CloseConnection))
                    {
                        while (dr.Read())
                        {
                            keys.Add(Convert.ToInt32(dr["CommentID"]));
                        }
                        dr.Close();
                    }
                    int totalRecords = Convert.ToInt32(sqlCommand.Parameters["@TotalRecords"].Value);
                    bool reverse = Convert.ToBoolean(sqlCommand.Parameters["@ReverseOrder"].Value);
                    conn.Close();

                    if (reverse) keys.Reverse();
                    BlockPagingID pagingID = new BlockPagingID(keys, totalRecords);
                    return pagingID;
                }
            }
        }

        /// <summary>
        /// Admin search over comments, by author user, auditing state, and text in the body or
        /// author name. Returns one page of comment IDs, newest first, with the total count.
        /// </summary>
        public override BlockPagingID GetCommentIDsForAdmin(int userID, AuditingStatusesForDisplay? auditingStatusForDisplay, string bodyKeywords, string author, int maxRecords, int pageSize, int pageIndex)
        {
            using (SqlConnection conn = GetWritableConnection())
            {
                using (SqlCommand sqlCommand = new SqlCommand(databaseOwner + ".pribenix_Common_GetPagingRecords", conn))
                {
                    sqlCommand.CommandType = CommandType.StoredProcedure;

                    StringBuilder fromClause = new StringBuilder();
                    StringBuilder whereClause = new StringBuilder();

                    fromClause.AppendFormat("{0}.pribenix_MicroBlogComments C with (nolock)", databaseOwner);

                    // Filters on C.UserID, the writer of the comment, whereas GetCommentIDsOfUser
                    // filters on OwnerUserID.
                    if (userID > 0) whereClause.AppendFormat(" and C.UserID = {0} ", userID);

                    if (auditingStatusForDisplay != null)
                        switch (auditingStatusForDisplay)
                        {
                            case AuditingStatusesForDisplay.AllowedOnly:
                            case AuditingStatusesForDisplay.AllAllowed:
                            case AuditingStatusesForDisplay.DeletedOnly:
                            case AuditingStatusesForDisplay.AllDeleted:
                                whereClause.AppendFormat(" and AuditingStatus={0} ", (int)auditingStatusForDisplay.Value);
                                break;
                            case AuditingStatusesForDisplay.AllPendingEx:
                            case AuditingStatusesForDisplay.AllAllowedEx:
                                whereClause.AppendFormat(" and AuditingStatus > {0} ", (int)auditingStatusForDisplay);
                                break;
                        }

                    // Both text filters wrap the escaped input in % on both sides, so they match
                    // anywhere in the text: author "an" becomes " and C.Author like '%an%' ".
                    if (!string.IsNullOrEmpty(bodyKeywords)) whereClause.AppendFormat(" and C.Body like '%{0}%' ", EscapeSqlStringLiteral(bodyKeywords));
                    if (!string.IsNullOrEmpty(author)) whereClause.AppendFormat(" and C.Author like '%{0}%' ", EscapeSqlStringLiteral(author));

                    if (whereClause.Length > 0) whereClause.Remove(0, 5);


                    // Back to the 1-based convention: page 1 of the admin grid is sent as 0.
                    sqlCommand.Parameters.Add("@PageIndex", SqlDbType.Int).Value = pageIndex - 1;
                    sqlCommand.Parameters.Add("@PageSize", SqlDbType.Int).Value = pageSize;
                    sqlCommand.Parameters.Add("@FromClause", SqlDbType.VarChar, 1024).Value = fromClause.ToString();
                    sqlCommand.Parameters.Add("@SelectFields", SqlDbType.VarChar, 512).Value = "C.CommentID";
                    sqlCommand.Parameters.Add("@WhereClause", SqlDbType.NVarChar, 4000).Value = whereClause.ToString();
                    sqlCommand.Parameters.Add("@SortField", SqlDbType.VarChar, 256).Value = "C.CommentID";
                    sqlCommand.Parameters.Add("@SortFieldIsDesc", SqlDbType.Bit).Value = true;
                    sqlCommand.Parameters.Add("@ReturnRecordCount", SqlDbType.Bit).Value = true;
                    sqlCommand.Parameters.Add("@MaxRecords", SqlDbType.Int).Value = maxRecords;
                    sqlCommand.Parameters.Add("@TotalRecords", SqlDbType.Int).Direction = ParameterDirection.Output;
                    sqlCommand.Parameters.Add("@ReverseOrder", SqlDbType.Bit).Direction = ParameterDirection.Output;

                    List<int> keys = new List<int>();
                    conn.Open();
                    using (SqlDataReader dr = sqlCommand.ExecuteReader(CommandBehavior.CloseConnection))
                    {
                        while (dr.Read())
                        {
                            keys.Add(Convert.ToInt32(dr["CommentID"]));
                        }
                        dr.Close();
                    }
                    int totalRecords = Convert.ToInt32(sqlCommand.Parameters["@TotalRecords"].Value);
                    bool reverse = Convert.ToBoolean(sqlCommand.Parameters["@ReverseOrder"].Value);
                    conn.Close();

                    if (reverse) keys.Reverse();
                    BlockPagingID pagingID = new BlockPagingID(keys, totalRecords);
                    return pagingID;
                }
            }
        }

        /// <summary>
        /// Returns the comments left on the user's items by other people: the owner must be the
        /// user and the writer must not be, so the user's own replies are excluded.
        /// </summary>
        public override BlockPagingID GetCommentIDsOfUser(int userID, AuditingStatusesForDisplay? auditingStatusForDisplay, int maxRecords, int pageIndex, int pageSize)
        {
            using (SqlConnection conn = GetReadOnlyConnection())
            {
                using (SqlCommand sqlCommand = new SqlCommand(databaseOwner + ".pribenix_Common_GetPagingRecords", conn))
                {
                    sqlCommand.CommandType = CommandType.StoredProcedure;

                    StringBuilder fromClause = new StringBuilder();
                    StringBuilder whereClause = new StringBuilder();

                    fromClause.AppendFormat("{0}.pribenix_MicroBlogComments C with (nolock)", databaseOwner);

                    // Both conditions use {0}; for user 42 the fragment is " and C.OwnerUserID =
                    // 42 and C.UserID <> 42 ".
                    whereClause.AppendFormat(" and C.OwnerUserID = {0} and C.UserID <> {0} ", userID);

                    if (auditingStatusForDisplay != null)
                        switch (auditingStatusForDisplay)
                        {
                            case AuditingStatusesForDisplay.AllowedOnly:
                            case AuditingStatusesForDisplay.AllAllowed:
                            case AuditingStatusesForDisplay.DeletedOnly:
                            case AuditingStatusesForDisplay.AllDeleted:
                                whereClause.AppendFormat(" and AuditingStatus={0} ", (int)auditingStatusForDisplay.Value);
                                break;
                            case AuditingStatusesForDisplay.AllPendingEx:
                            case AuditingStatusesForDisplay.AllAllowedEx:
                                whereClause.AppendFormat(" and AuditingStatus > {0} ", (int)auditingStatusForDisplay);
                                break;
                        }

                    if (whereClause.Length > 0) whereClause.Remove(0, 5);

                    // Only the first block is requested, sized by maxRecords and starting at page
                    // 0, whatever pageIndex and pageSize hold.
                    sqlCommand.Parameters.Add("@PageIndex", SqlDbType.Int).Value = 0;
                    sqlCommand.Parameters.Add("@PageSize", SqlDbType.Int).Value = maxRecords;
                    sqlCommand.Parameters.Add("@FromClause", SqlDbType.VarChar, 1024).Value = fromClause.ToString();
                    sqlCommand.Parameters.Add("@SelectFields", SqlDbType.VarChar, 512).Value = "C.CommentID";
                    sqlCommand.Parameters.Add("@WhereClause", SqlDbType.NVarChar, 4000).Value = whereClause.ToString();
                    sqlCommand.Parameters.Add("@SortField", SqlDbType.VarChar, 256).Value = "C.CommentID";
                    sqlCommand.Parameters.Add("@SortFieldIsDesc", SqlDbType.Bit).Value = true;
                    sqlCommand.Parameters.Add("@ReturnRecordCount", SqlDbType.Bit).Value = true;
                    sqlCommand.Parameters.Add("@MaxRecords", SqlDbType.Int).Value = maxRecords;
                    sqlCommand.Parameters.Add("@TotalRecords", SqlDbType.Int).Direction = ParameterDirection.Output;
                    sqlCommand.Parameters.Add("@ReverseOrder", SqlDbType.Bit).Direction = ParameterDirection.Output;

                    List<int> keys = new List<int>();
                    conn.Open();
                    using (SqlDataReader dr = sqlCommand.ExecuteReader(CommandBehavior.CloseConnection))
                    {
                        while (dr.Read())
                        {
                            keys.Add(Convert.ToInt32(dr["CommentID"]));
                        }
                        dr.Close();
                    }
                    int totalRecords = Convert.ToInt32(sqlCommand.Parameters["@TotalRecords"].Value);
                    bool reverse = Convert.ToBoolean(sqlCommand.Parameters["@ReverseOrder"].Value);
                    conn.Close();

                    if (reverse) keys.Reverse();
                    BlockPagingID pagingID = new BlockPagingID(keys, totalRecords);
                    return pagingID;
                }
            }
        }

        /// <summary>
        /// Returns the comments the user wrote, newest first, as a first block of up to maxRecords
        /// IDs along with the total count.
        /// </summary>
        public override DalroNia.Common.BlockPagingID GetSendCommentIDsOfUser(int userID, int maxRecords, int pageIndex, int pageSize)
        {
            using (SqlConnection conn = GetReadOnlyConnection())
            {
                using (SqlCommand sqlCommand = new SqlCommand(databaseOwner + ".pribenix_Common_GetPagingRecords", conn))
                {
                    sqlCommand.CommandType = CommandType.StoredProcedure;

                    StringBuilder fromClause = new StringBuilder();
                    StringBuilder whereClause = new StringBuilder();

                    fromClause.AppendFormat("{0}.pribenix_MicroBlogComments C with (nolock)", databaseOwner);

                    whereClause.AppendFormat(" and C.UserID = {0} ", userID);

                    // The single user condition always exists, so this strip always leaves
                    // "C.UserID = n ".
                    if (whereClause.Length > 0) whereClause.Remove(0, 5);

                    sqlCommand.Parameters.Add("@PageIndex", SqlDbType.Int).Value = 0;
                    sqlCommand.Parameters.Add("@PageSize", SqlDbType.Int).Value = maxRecords;
                    sqlCommand.Parameters.Add("@FromClause", SqlDbType.VarChar, 1024).Value = fromClause.ToString();
                    sqlCommand.Parameters.Add("@SelectFields", SqlDbType.VarChar, 512).Value = "C.CommentID";
                    sqlCommand.Parameters.Add("@WhereClause", SqlDbType.NVarChar, 4000).Value = whereClause.ToString();
                    sqlCommand.Parameters.Add("@SortField", SqlDbType.VarChar, 256).Value = "C.CommentID";
                    sqlCommand.Parameters.Add("@SortFieldIsDesc", SqlDbType.Bit).Value = true;
                    sqlCommand.Parameters.Add("@ReturnRecordCount", SqlDbType.Bit).Value = true;
                    sqlCommand.Parameters.Add("@MaxRecords", SqlDbType.Int).Value = maxRecords;
                    sqlCommand.Parameters.Add("@TotalRecords", SqlDbType.Int).Direction = ParameterDirection.Output;
                    sqlCommand.Parameters.Add("@ReverseOrder", SqlDbType.Bit).Direction = ParameterDirection.Output;

                    List<int> keys = new List<int>();
                    conn.Open();
                    using (SqlDataReader dr = sqlCommand.ExecuteReader(CommandBehavior.CloseConnection))
                    {
                        while (dr.Read())
                        {
                            keys.Add(Convert.ToInt32(dr["CommentID"]));
                        }
                        dr.Close();
                    }
                    int totalRecords = Convert.ToInt32(sqlCommand.Parameters["@TotalRecords"].Value);
                    bool reverse = Convert.ToBoolean(sqlCommand.Parameters["@ReverseOrder"].Value);
                    conn.Close();

                    if (reverse) keys.Reverse();
                    BlockPagingID pagingID = new BlockPagingID(keys, totalRecords);
                    return pagingID;
                }
            }
        }

        /// <summary>
        /// A single method serves both create and update, chosen by dataProviderAction. Featured
        /// topics carry three extra fields that are sent only when IsFeatured is true.
        /// </summary>
        public override void CreateUpdateTopic(MicroBlogTopic topic, DataProviderAction dataProviderAction)
        {
            using (SqlConnection conn = GetWritableConnection())
            {
                SqlCommand sqlCommand = new SqlCommand(databaseOwner + ".pribenix_MicroBlogTopic_CreateUpdateDelete", conn);
                sqlCommand.CommandType = CommandType.StoredProcedure;
                // On Create, @TopicID is an output that receives the new identity. On any other
                // action, the caller's TopicID is sent as input, so the topic being updated must
                // already carry its ID.
                if (dataProviderAction == DataProviderAction.Create)
                    sqlCommand.Parameters.Add("@TopicID", SqlDbType.Int).Direction = ParameterDirection.Output;
                else
                    sqlCommand.Parameters.Add("@TopicID", SqlDbType.Int).Value = topic.TopicID;

                sqlCommand.Parameters.Add("@Action", SqlDbType.Int).Value = (int)dataProviderAction;
                sqlCommand.Parameters.Add("@Body", SqlDbType.NVarChar, 150).Value = topic.Body;
                sqlCommand.Parameters.Add("@UserID", SqlDbType.Int).Value = topic.UserID;
                sqlCommand.Parameters.Add("@Title", SqlDbType.NVarChar, 150).Value = topic.Title;
                sqlCommand.Parameters.Add("@IsFeatured", SqlDbType.Bit).Value = topic.IsFeatured;

                // IsFeatured requires the object to be a MicroBlogFeaturedTopic. The as-cast
                // returns null for any other type, and reading Description would then throw a
                // NullReferenceException.
                if (topic.IsFeatured)
                {
                    MicroBlogFeaturedTopic featured = topic as MicroBlogFeaturedTopic;
                    sqlCommand.Parameters.Add("@Description", SqlDbType.NVarChar, 512).Value = featured.Description;
                    sqlCommand.Parameters.Add("@FileName", SqlDbType.NVarChar, 255).Value = featured.FileName;
                    sqlCommand.Parameters.Add("@UserNames", SqlDbType.NVarChar, 200).Value = featured.UserNames;
                }

                conn.Open();
                sqlCommand.ExecuteNonQuery();
                conn.Close();

                try
                {
                    // After an update, this reads back the same TopicID that was sent, and
                    // DateCreated is still reset to the current local time. A DBNull output is
                    // swallowed and leaves both unchanged.
                    topic.TopicID = (int)sqlCommand.Parameters["@TopicID"].Value;
                    topic.DateCreated = DateTime.Now;
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Deletes a topic through the same create/update/delete procedure, sending only the action
        /// and the ID.
        /// </summary>
        public override void DeleteTopic(int topicID)
        {
            using (SqlConnection conn = GetWritableConnection())
            {
                SqlCommand sqlCommand = new SqlCommand(databaseOwner + ".pribenix_MicroBlogTopic_CreateUpdateDelete", conn);
                sqlCommand.CommandType = CommandType.StoredProcedure;

                // The enum is assigned without an int cast here; SqlClient converts it to the
                // declared Int type when the command runs.
                sqlCommand.Parameters.Add("@Action", SqlDbType.Int).Value = DataProviderAction.Delete;
                sqlCommand.Parameters.Add("@TopicID", SqlDbType.Int).Value = topicID;
                conn.Open();
                sqlCommand.ExecuteNonQuery();
                conn.Close();
            }
        }

        /// <summary>
        /// Saves a topic keyword as a favorite of the user through the shared create/delete
        /// procedure.
        /// </summary>
        public override void CreateTopicFavorite(int userID, string keyword)
        {
            using (SqlConnection conn = GetWritableConnection())
            {
                SqlCommand sqlCommand = new SqlCommand(databaseOwner + ".pribenix_MicroBlogFavoriteTopic_CreateDelete", conn);
                sqlCommand.CommandType = CommandType.StoredProcedure;
                sqlCommand.Parameters.Add("@Action", SqlDbType.Int).Value = DataProviderAction.Create;
                sqlCommand.Parameters.Add("@Keyword", SqlDbType.NVarChar, 64).Value = keyword;
                // @UserID is declared as NVarChar of size 64 here, while DeleteTopicFavorite
                // declares it as Int, so the integer is sent as text in this method.
                sqlCommand.Parameters.Add("@UserID", SqlDbType.NVarChar, 64).Value = userID;
                conn.Open();
                sqlCommand.ExecuteNonQuery();
                conn.Close();
            }
        }

        /// <summary>
        /// Removes the user's favorite keyword; it matches on the keyword and user rather than on
        /// an ID.
        /// </summary>
        public override void DeleteTopicFavorite(int userID, string keyword)
        {
            using (SqlConnection conn = GetWritableConnection())
            {
                SqlCommand sqlCommand = new SqlCommand(databaseOwner + ".pribenix_MicroBlogFavoriteTopic_CreateDelete", conn);
                sqlCommand.CommandType = CommandType.StoredProcedure;
                sqlCommand.Parameters.Add("@Action", SqlDbType.Int).Value = DataProviderAction.Delete;
                sqlCommand.Parameters.Add("@Keyword", SqlDbType.NVarChar, 64).Value = keyword;
                sqlCommand.Parameters.Add("@UserID", SqlDbType.Int).Value = userID;
                conn.Open();
                sqlCommand.ExecuteNonQuery();
                conn.Close();
            }
        }

        /// <summary>
        /// Returns the topic mapped from the first row, or null when none is found.
        /// </summary>
        public override MicroBlogTopic GetMicroBlogTopic(int topicID)
        {
            using (SqlConnection conn = GetReadOnlyConnection())
            {
                SqlCommand sqlCommand = new SqlCommand(databaseOwner + ".pribenix_MicroBlogTopic_Get", conn);
                sqlCommand.CommandType = CommandType.StoredProcedure;
                sqlCommand.Parameters.Add("@TopicID", SqlDbType.Int).Value = topicID;
                MicroBlogTopic topic = null;
                conn.Open();
                using (SqlDataReader dr = sqlCommand.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    if (dr.Read())
                    {
                        topic = PopulateMicroBlogTopicFromIDataReader(dr);
                    }
                    dr.Close();
                }
                sqlCommand.Dispose();
                conn.Close();
                return topic;
            }
        }

        /// <summary>
        /// Admin search over topics by body text and featured flag. Returns one page of topic IDs,
        /// newest first, with the total count.
        /// </summary>
        public override BlockPagingID GetTopiceIDsForAdmin(string bodyKeyword, bool? isFeatured, int maxRecords, int pageSize, int pageIndex)
        {
            using (SqlConnection conn = GetWritableConnection())
            {
                using (SqlCommand sqlCommand = new SqlCommand(databaseOwner + ".pribenix_Common_GetPagingRecords", conn))
                {
                    sqlCommand.CommandType = CommandType.StoredProcedure;
                    string fromClause = string.Format("{0}.pribenix_MicroBlogTopics T with (nolock)", databaseOwner);
                    StringBuilder whereClause = new StringBuilder();

                    // The body filter matches anywhere, for example " and T.Body like '%news%' ".
                    if (!string.IsNullOrEmpty(bodyKeyword)) whereClause.AppendFormat(" and T.Body like '%{0}%' ", EscapeSqlStringLiteral(bodyKeyword));
                    if (isFeatured != null && isFeatured.Value) whereClause.AppendFormat(" and T.IsFeatured = {0} ", isFeatured.Value ? 1 : 0);
                    if (whereClause.Length > 0) whereClause.Remove(0, 5);

                    sqlCommand.Parameters.Add("@PageIndex", SqlDbType.Int).Value = pageIndex - 1;
                    sqlCommand.Parameters.Add("@PageSize", SqlDbType.Int).Value = pageSize;
                    sqlCommand.Parameters.Add("@FromClause", SqlDbType.VarChar, 1024).Value = fromClause;
                    sqlCommand.Parameters.Add("@SelectFields", SqlDbType.VarChar, 512).Value = "T.TopicID";
                    sqlCommand.Parameters.Add("@WhereClause", SqlDbType.NVarChar, 4000).Value = whereClause.ToString();
                    sqlCommand.Parameters.Add("@SortField", SqlDbType.VarChar, 256).Value = "T.TopicID";
                    sqlCommand.Parameters.Add("@SortFieldIsDesc", SqlDbType.Bit).Value = true;
                    sqlCommand.Parameters.Add("@ReturnRecordCount", SqlDbType.Bit).Value = true;
                    sqlCommand.Parameters.Add("@MaxRecords", SqlDbType.Int).Value = maxRecords;
                    sqlCommand.Parameters.Add("@TotalRecords", SqlDbType.Int).Direction = ParameterDirection.Output;
                    sqlCommand.Parameters.Add("@ReverseOrder", SqlDbType.Bit).Direction = ParameterDirection.Output;

                    List<int> keys = new List<int>();
                    conn.Open();
                    using (SqlDataReader dr = sqlCommand.ExecuteReader(CommandBehavior.CloseConnection))
                    {
                        while (dr.Read())
                        {
                            keys.Add(Convert.ToInt32(dr["TopicID"]));
                        }
                        dr.Close();
                    }
                    int totalRecords = Convert.ToInt32(sqlCommand.Parameters["@TotalRecords"].Value);
                    bool reverse = Convert.ToBoolean(sqlCommand.Parameters["@ReverseOrder"].Value);
                    conn.Close();

                    if (reverse) keys.Reverse();
                    BlockPagingID pagingID = new BlockPagingID(keys, totalRecords);
                    return pagingID;
                }
            }
        }

        /// <summary>
        /// Returns up to maxRecords topic IDs ranked by recency, item count or stage item count, as
        /// one block with no total count.
        /// </summary>
        public override BlockPagingID GetTopicIDsSortBy(TopicSortBy sortBy, int maxRecords, int pageIndex, int pageSize)
        {
            using (SqlConnection conn = GetReadOnlyConnection())
            {
                SqlCommand sqlCommand = new SqlCommand(databaseOwner + ".pribenix_Common_GetPagingRecordsWithNotIn", conn);
                sqlCommand.CommandType = CommandType.StoredProcedure;
                StringBuilder fromClause = new StringBuilder();
                // No filter is ever added to this builder, so the WHERE text sent is empty and all
                // topics are ranked.
                StringBuilder whereClause = new StringBuilder();

                fromClause.AppendFormat("{0}.pribenix_MicroBlogTopics T with (nolock)", databaseOwner);
              
                string orderByClause;
                switch (sortBy)
                {
                    // DateCreated is represented by TopicID, so newer topics, with larger IDs,
                    // come first.
                    case TopicSortBy.DateCreated:
                        orderByClause = " T.TopicID desc ";
                        break;
                    case TopicSortBy.ItemCount:
                        orderByClause = " T.ItemCount desc ";
                        break;
                    case TopicSortBy.StageItemCount:
                        orderByClause = " T.StageItemCount desc ";
                        break;
                    default:
                        orderByClause = " T.TopicID desc ";
                        break;
                }

                // The query always requests page 0 sized maxRecords; the pageIndex and pageSize
                // arguments are not part of the query.
                sqlCommand.Parameters.Add("@PageIndex", SqlDbType.Int).Value = 0;
                sqlCommand.Parameters.Add("@PageSize", SqlDbType.Int).Value = maxRecords;
                sqlCommand.Parameters.Add("@FromClause", SqlDbType.VarChar, 1024).Value = fromClause.ToString();
                sqlCommand.Parameters.Add("@SelectFields", SqlDbType.VarChar, 512).Value = "T.TopicID";
                sqlCommand.Parameters.Add("@WhereClause", SqlDbType.NVarChar, 4000).Value = whereClause.ToString();
                sqlCommand.Parameters.Add("@OrderByClause", SqlDbType.VarChar, 256).Value = orderByClause;
                sqlCommand.Parameters.Add("@UniqueField", SqlDbType.VarChar, 512).Value = "T.TopicID";
                sqlCommand.Parameters.Add("@ReturnRecordCount", SqlDbType.Bit).Value = false;
                sqlCommand.Parameters.Add("@MaxRecords", SqlDbType.Int).Value = maxRecords;
                sqlCommand.Parameters.Add("@TotalRecords", SqlDbType.Int).Direction = ParameterDirection.Output;

                List<int> keys = new List<int>();
                conn.Open();
                using (SqlDataReader dr = sqlCommand.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    while (dr.Read())
                    {
                        keys.Add(Convert.ToInt32(dr["TopicID"]));
                    }
                    dr.Close();
                }
                conn.Close();
                BlockPagingID pagingID = new BlockPagingID(keys);
                return pagingID;
            }
        }

        /// <summary>
        /// Returns the user's favorite topic keywords as strings, in the order the procedure
        /// returns them.
        /// </summary>
        public override IList<string> GetTopicesFavorites(int userID)
        {
            using (SqlConnection conn = GetReadOnlyConnection())
            {
                SqlCommand sqlCommand = new SqlCommand(databaseOwner + ".pribenix_MicroBlogFavoriteTopices_Get", conn);
                sqlCommand.CommandType = CommandType.StoredProcedure;
                sqlCommand.Parameters.Add("@UserID", SqlDbType.Int).Value = userID;
                List<string> keywords = new List<string>();
                conn.Open();
                using (SqlDataReader dr = sqlCommand.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    while (dr.Read())
                    {
                        // ToString turns a DBNull keyword into an empty string instead of
                        // throwing.
                        keywords.Add(dr["Keyword"].ToString());
                    }
                    dr.Close();
                }
                sqlCommand.Dispose();
                conn.Close();
                // An empty result becomes null, not an empty list, so callers must check for null
                // before iterating.
                return keywords.Count > 0 ? keywords : null;
            }
        }

        /// <summary>
        /// Builds a lookup from topic body text to topic ID, covering every topic the procedure
        /// returns. It reads from the writable database.
        /// </summary>
        public override Dictionary<string, int> GetTopicWithTopicIDDict()
        {
            using (SqlConnection conn = GetWritableConnection())
            {
                SqlCommand sqlCommand = new SqlCommand(databaseOwner + ".pribenix_MicroBlog_GetTopicWithTopicID", conn);
                sqlCommand.CommandType = CommandType.StoredProcedure;

                Dictionary<string, int> topicIDDict = new Dictionary<string, int>();
                conn.Open();
                using (SqlDataReader dr = sqlCommand.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    while (dr.Read())
                    {
                        // The indexer overwrites, so if two topics share a body, the one read last
                        // wins instead of a duplicate-key exception being thrown.
                        topicIDDict[dr["body"].ToString()] = Convert.ToInt32(dr["TopicID"]);
                    }
                    dr.Close();
                }
                conn.Close();
                return topicIDDict;
            }
        }

        /// <summary>
        /// Creates or updates a screen according to dataProviderAction. On Create, the generated
        /// ScreenID and a local creation time are copied onto the object.
        /// </summary>
        public override void CreateUpdateScreen(MicroBlogScreen screen, DataProviderAction dataProviderAction)
        {
            using (SqlConnection conn = GetWritableConnection())
            {
                SqlCommand sqlCommand = new SqlCommand(databaseOwner + ".pribenix_MicroBlogScreen_CreateDelete", conn);
                sqlCommand.CommandType = CommandType.StoredProcedure;
                // Same pattern as topics: output on Create, input carrying the existing ID
                // otherwise.
                if (dataProviderAction == DataProviderAction.Create)
                    sqlCommand.Parameters.Add("@ScreenID", SqlDbType.Int).Direction = ParameterDirection.Output;
                else
                    sqlCommand.Parameters.Add("@ScreenID", SqlDbType.Int).Value = screen.ScreenID;

                sqlCommand.Parameters.Add("@Action", SqlDbType.Int).Value = (int)dataProviderAction;
                sqlCommand.Parameters.Add("@ScreenName", SqlDbType.NVarChar, 64).Value = screen.ScreenName;
                sqlCommand.Parameters.Add("@UserID", SqlDbType.Int).Value = screen.UserID;
                sqlCommand.Parameters.Add("@Keyword", SqlDbType.NVarChar, 150).Value = screen.Keyword;
                sqlCommand.Parameters.Add("@IsFilter", SqlDbType.Bit).Value = screen.IsFilter;
                sqlCommand.Parameters.Add("@IsDeadline", SqlDbType.Bit).Value = screen.IsDeadline;
                sqlCommand.Parameters.Add("@IsPause", SqlDbType.Bit).Value = screen.IsPause;
                // Start and end dates are sent as DateTime; out-of-range values such as
                // DateTime.MinValue fall outside what SqlDbType.DateTime accepts and make
                // execution fail.
                sqlCommand.Parameters.Add("@StartDate", SqlDbType.DateTime).Value = screen.StartDate;
                sqlCommand.Parameters.Add("@EndDate", SqlDbType.DateTime).Value = screen.EndDate;
                sqlCommand.Parameters.Add("@AuditingStatus", SqlDbType.Int).Value = screen.AuditingStatus;

                conn.Open();
                sqlCommand.ExecuteNonQuery();
                conn.Close();

                try
                {
                    // After an update, this reads back the ID that was passed in; a DBNull output
                    // is swallowed and leaves the object as it was.
                    screen.ScreenID = (int)sqlCommand.Parameters["@ScreenID"].Value;
                    screen.DateCreated = DateTime.Now;
                }
                catch
                {

                }
            }
        }

        /// <summary>
        /// Deletes a screen through the same procedure used to create it, sending the Delete action
        /// and the ID.
        /// </summary>
        public override void DeleteScreen(int screenID)
        {
            using (SqlConnection conn = GetWritableConnection())
            {
                SqlCommand sqlCommand = new SqlCommand(databaseOwner + ".pribenix_MicroBlogScreen_CreateDelete", conn);
                sqlCommand.CommandType = CommandType.StoredProcedure;

                sqlCommand.Parameters.Add("@Action", SqlDbType.Int).Value = (int)DataProviderAction.Delete;
                sqlCommand.Parameters.Add("@ScreenID", SqlDbType.Int).Value = screenID;
                conn.Open();
                sqlCommand.ExecuteNonQuery();
                conn.Close();
            }
        }

        /// <summary>
        /// Adds a thread to the favorites of a screen under the given serial number, using the
        /// Create action of the shared procedure.
        /// </summary>
        public override void CreateFavoriteOfScreen(int screenID, int serialNumber, int threadID)
        {
            using (SqlConnection conn = GetWritableConnection())
            {
                SqlCommand sqlCommand = new SqlCommand(databaseOwner + ".pribenix_MicroBlogFavoriteScreenItem_CreateDelete", conn);
                sqlCommand.CommandType = CommandType.StoredProcedure;
                sqlCommand.Parameters.Add("@Action", SqlDbType.Int).Value = (int)DataProviderAction.Create;
                sqlCommand.Parameters.Add("@ScreenID", SqlDbType.Int).Value = screenID;
                sqlCommand.Parameters.Add("@SerialNumber", SqlDbType.Int).Value = serialNumber;
                sqlCommand.Parameters.Add("@ThreadID", SqlDbType.Int).Value = threadID;
                conn.Open();
                sqlCommand.ExecuteNonQuery();
                conn.Close();
            }
        }

        /// <summary>
        /// Adds each listed thread to the screen with one procedure call per thread, and returns
        /// the item ID the procedure assigned to each one, in input order.
        /// </summary>
        public override List<ScreenItem> CreateMicroBlogsOfScreen(List<int> threadIDs, int screenID)
        {
            using (SqlConnection conn = GetWritableConnection())
            {
                SqlCommand sqlCommand = new SqlCommand(databaseOwner + ".pribenix_MicroBlog_CreateDeleteOfScreen", conn);
                sqlCommand.CommandType = CommandType.StoredProcedure;
                sqlCommand.Parameters.Add("@Action", SqlDbType.Int).Value = (int)DataProviderAction.Create;
                sqlCommand.Parameters.Add("@ThreadID", SqlDbType.Int);
                // One output parameter is reused across iterations; each call overwrites it, so it
                // is read immediately after every execution.
                sqlCommand.Parameters.Add("@ItemID", SqlDbType.Int).Direction = ParameterDirection.Output;
                sqlCommand.Parameters.Add("@ScreenID", SqlDbType.Int).Value = screenID;
                conn.Open();
                List<ScreenItem> ScreenItems = new List<ScreenItem>();
                foreach (int threadID in threadIDs)
                {
                    ScreenItem screenItem = new ScreenItem();
                    sqlCommand.Parameters["@ThreadID"].Value = threadID;
                    sqlCommand.ExecuteNonQuery();
                    screenItem.ThreadID = threadID;
                    // Read before the next ExecuteNonQuery replaces it. A DBNull here throws out
                    // of the loop and is not caught, unlike in the create methods above.
                    screenItem.ItemID = (int)sqlCommand.Parameters["@ItemID"].Value;
                    ScreenItems.Add(screenItem);
                }
                conn.Close();
                return ScreenItems;
            }
        }

        /// <summary>
        /// Inserts one thread into a screen relative to the given top thread, and returns the new
        /// item ID, or 0 when the procedure supplies no usable ID.
        /// </summary>
        public override int InsertMicroBlogsOfScreen(int threadID, int toptreadID, int screenID)
        {
            using (SqlConnection conn = GetWritableConnection())
            {
                SqlCommand sqlCommand = new SqlCommand(databaseOwner + ".pribenix_MicroBlog_InsertOfScreen", conn);
                sqlCommand.CommandType = CommandType.StoredProcedure;
                sqlCommand.Parameters.Add("@ItemID", SqlDbType.Int).Direction = ParameterDirection.Output;
                sqlCommand.Parameters.Add("@TopThreadID", SqlDbType.Int).Value = toptreadID;
                sqlCommand.Parameters.Add("@ScreenID", SqlDbType.Int).Value = screenID;
                sqlCommand.Parameters.Add("@ThreadID", SqlDbType.Int).Value = threadID;
                conn.Open();
                sqlCommand.ExecuteNonQuery();
                conn.Close();
                try
                {
                   // The unboxing cast throws on DBNull; the empty catch then lets execution fall
                   // through to return 0.
                   return (int)sqlCommand.Parameters["@ItemID"].Value;
                }
                catch
                {

                }
                return 0;
            }
        }

        /// <summary>
        /// Removes the listed items from the screen with one Delete-action call per item ID over a
        /// shared connection. Items removed before a failure stay removed.
        /// </summary>
        public override void DeleteMicroBlogsOfScreen(List<int> itemIDs, int screenID)
        {
            using (SqlConnection conn = GetWritableConnection())
            {
                SqlCommand sqlCommand = new SqlCommand(databaseOwner + ".pribenix_MicroBlog_CreateDeleteOfScreen", conn);
                sqlCommand.CommandType = CommandType.StoredProcedure;
                sqlCommand.Parameters.Add("@Action", SqlDbType.Int).Value = (int)DataProviderAction.Delete;
                sqlCommand.Parameters.Add("@ItemID", SqlDbType.Int);
                sqlCommand.Parameters.Add("@ScreenID", SqlDbType.Int).Value = screenID;
                conn.Open();
                foreach (int itemID in itemIDs)
                {
                    sqlCommand.Parameters["@ItemID"].Value = itemID;
                    sqlCommand.ExecuteNonQuery();
                }
                conn.Close();
            }
        }

        /// <summary>
        /// Removes a thread from the screen's favorites, matched by screen and thread; no serial
        /// number is sent.
        /// </summary>
        public override void DeleteFavoriteOfScreen(int screenID, int threadID)
        {
            using (SqlConnection conn = GetWritableConnection())
            {
                SqlCommand sqlCommand = new SqlCommand(databaseOwner + ".pribenix_MicroBlogFavoriteScreenItem_CreateDelete", conn);
                sqlCommand.CommandType = CommandType.StoredProcedure;
                sqlCommand.Parameters.Add("@Action", SqlDbType.Int).Value = (int)DataProviderAction.Delete;
                sqlCommand.Parameters.Add("@ScreenID", SqlDbType.Int).Value = screenID;
                sqlCommand.Parameters.Add("@ThreadID", SqlDbType.Int).Value = threadID;
                conn.Open();
                sqlCommand.ExecuteNonQuery();
                conn.Close();
            }
        }

        /// <summary>
        /// Sets one auditing status on every listed screen, one call per ID, with the same
        /// partial-update behavior on failure as the other bulk updates.
        /// </summary>
        public override void UpdateScreenAuditingStatuses(List<int> screenIDs, AuditingStatuses auditingStatus)
        {
            using (SqlConnection conn = GetWritableConnection())
            {
                SqlCommand sqlCommand = new SqlCommand(databaseOwner + ".pribenix_MicroBlogScreen_UpdateAuditingStatus", conn);
                sqlCommand.CommandType = CommandType.StoredProcedure;
                sqlCommand.Parameters.Add("@ScreenID", SqlDbType.Int);
                sqlCommand.Parameters.Add("@AuditingStatus", SqlDbType.Int).Value = (int)auditingStatus;

                conn.Open();
                foreach (int screenID in screenIDs)
                {
                    sqlCommand.Parameters["@ScreenID"].Value = screenID;
                    sqlCommand.ExecuteNonQuery();
                }
                conn.Close();
            }
        }

        /// <summary>
        /// Sets the auditing status of each thread within one screen. The result maps each affected
        /// item ID back to its thread ID.
        /// </summary>
        public override Dictionary<int, int> UpdateThreadsAuditingStatusesOfScreen(List<int> threadIDs, int screenID, AuditingStatuses auditingStatus)
        {
            using (SqlConnection conn = GetWritableConnection())
            {
                SqlCommand sqlCommand = new SqlCommand(databaseOwner + ".pribenix_MicroBlog_UpdateAuditingStatusOfScreen", conn);
                sqlCommand.CommandType = CommandType.StoredProcedure;
                sqlCommand.Parameters.Add("@ThreadID", SqlDbType.Int);
                sqlCommand.Parameters.Add("@ScreenID", SqlDbType.Int).Value = screenID;
                sqlCommand.Parameters.Add("@AuditingStatus", SqlDbType.Int).Value = (int)auditingStatus;

                conn.Open();
                int itemID = 0;
                Dictionary<int, int> threadItemIDs = new Dictionary<int, int>();
                foreach (int threadID in threadIDs)
                {
                    sqlCommand.Parameters["@ThreadID"].Value = threadID;
                    itemID = 0;
                    // ExecuteScalar returns the first column of the first row, the item ID. A
                    // value that does not parse as an integer leaves itemID at 0.
                    int.TryParse(sqlCommand.ExecuteScalar().ToString(), out itemID);
                    // Only positive item IDs are recorded, so threads that yield no item are left
                    // out of the result. A repeated item ID keeps the later thread.
                    if (itemID > 0) threadItemIDs[itemID] = threadID;
                }
                conn.Close();
                return threadItemIDs;
            }
        }

        /// <summary>
        /// Admin search over screens by owner, auditing state and name. Returns one page of screen
        /// IDs, newest first, with the total count.
        /// </summary>
        public override BlockPagingID GetScreenIDsForAdmin(string keyword, int? userID, AuditingStatusesForDisplay? auditingStatusForDisplay, int maxRecords, int pageSize, int pageIndex)
        {
            using (SqlConnection conn = GetWritableConnection())
            {
                using (SqlCommand sqlCommand = new SqlCommand(databaseOwner + ".pribenix_Common_GetPagingRecords", conn))
                {
                    sqlCommand.CommandType = CommandType.StoredProcedure;

                    string fromClause = string.Format("{0}.pribenix_MicroBlogScreens S with (nolock)", databaseOwner);
                    StringBuilder whereClause = new StringBuilder();

                    // A null or non-positive userID lists screens of every owner.
                    if (userID != null && userID.Value > 0) whereClause.AppendFormat(" and S.UserID = {0} ", userID.Value);
                    
                    if (auditingStatusForDisplay != null)
                        switch (auditingStatusForDisplay)
                        {
                            case AuditingStatusesForDisplay.AllowedOnly:
                            case AuditingStatusesForDisplay.AllAllowed:
                            case AuditingStatusesForDisplay.DeletedOnly:
                            case AuditingStatusesForDisplay.AllDeleted:
                                whereClause.AppendFormat(" and S.AuditingStatus={0} ", (int)auditingStatusForDisplay.Value);
                                break;
                            case AuditingStatusesForDisplay.AllPendingEx:
                            case AuditingStatusesForDisplay.AllAllowedEx:
                                whereClause.AppendFormat(" and S.AuditingStatus > {0} ", (int)auditingStatusForDisplay);
                                break;
                        }
                    // The name filter matches anywhere: keyword "a'b" becomes " and S.ScreenName
                    // like '%a''b%' ".
                    if (!string.IsNullOrEmpty(keyword)) whereClause.AppendFormat(" and S.ScreenName like '%{0}%' ", EscapeSqlStringLiteral(keyword));

                    if (whereClause.Length > 0) whereClause.Remove(0, 5);

                    sqlCommand.Parameters.Add("@PageIndex", SqlDbType.Int).Value = pageIndex - 1;
                    sqlCommand.Parameters.Add("@PageSize", SqlDbType.Int).Value = pageSize;
                    sqlCommand.Parameters.Add("@FromClause", SqlDbType.VarChar, 1024).Value = fromClause;
                    sqlCommand.Parameters.Add("@SelectFields", SqlDbType.VarChar, 512).Value = "S.ScreenID";
                    sqlCommand.Parameters.Add("@WhereClause", SqlDbType.NVarChar, 4000).Value = whereClause.ToString();
                    sqlCommand.Parameters.Add("@SortField", SqlDbType.VarChar, 256).Value = "S.ScreenID";
                    sqlCommand.Parameters.Add("@SortFieldIsDesc", SqlDbType.Bit).Value = true;
                    sqlCommand.Parameters.Add("@ReturnRecordCount", SqlDbType.Bit).Value = true;
                    sqlCommand.Parameters.Add("@MaxRecords", SqlDbType.Int).Value = maxRecords;
                    sqlCommand.Parameters.Add("@TotalRecords", SqlDbType.Int).Direction = ParameterDirection.Output;
                    sqlCommand.Parameters.Add("@ReverseOrder", SqlDbType.Bit).Direction = ParameterDirection.Output;

                    List<int> keys = new List<int>();
                    conn.Open();
                    using (SqlDataReader dr = sqlCommand.ExecuteReader(CommandBehavior.CloseConnection))
                    {
                        while (dr.Read())
                        {
                            keys.Add(Convert.ToInt32(dr["ScreenID"]));
                        }
                        dr.Close();
                    }
                    int totalRecords = Convert.ToInt32(sqlCommand.Parameters["@TotalRecords"].Value);
                    bool reverse = Convert.ToBoolean(sqlCommand.Parameters["@ReverseOrder"].Value);
                    conn.Close();

                    if (reverse) keys.Reverse();
                    BlockPagingID pagingID = new BlockPagingID(keys,totalRecords);
                    return pagingID;
                }
            }
        }

        /// <summary>
        /// Returns the screen mapped from the first row, or null when no row comes back.
        /// </summary>
        public override MicroBlogScreen GetScreen(int screenID)
        {
            using (SqlConnection conn = GetReadOnlyConnection())
            {
                SqlCommand sqlCommand = new SqlCommand(databaseOwner + ".pribenix_MicroBlogScreen_Get", conn);
                sqlCommand.CommandType = CommandType.StoredProcedure;
                sqlCommand.Parameters.Add("@ScreenID", SqlDbType.Int).Value = screenID;
                MicroBlogScreen screen = null;
                conn.Open();
                using (SqlDataReader dr = sqlCommand.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    if (dr.Read())
                    {
                        screen = PopulateMicroBlogScreenFromIDataReader(dr);
                    }
                    dr.Close();
                }
                sqlCommand.Dispose();
                conn.Close();
                return screen;
            }
        }

        /// <summary>
        /// Returns one page of screen IDs, newest first, with the total count. It reads from the
        /// writable database and filters by owner only for a positive userID.
        /// </summary>
        public override BlockPagingID GetScreenIDs(int userID, int maxRecords, int pageSize, int pageIndex)
        {
            using (SqlConnection conn = GetWritableConnection())
            {
                using (SqlCommand sqlCommand = new SqlCommand(databaseOwner + ".pribenix_Common_GetPagingRecords", conn))
                {
                    sqlCommand.CommandType = CommandType.StoredProcedure;

                    StringBuilder fromClause = new StringBuilder();
                    StringBuilder whereClause = new StringBuilder();

                    fromClause.AppendFormat("{0}.pribenix_MicroBlogScreens S with (nolock)", databaseOwner);

                    // For userID 0 or below the builder stays empty, and all screens are paged.
                    if (userID > 0) whereClause.AppendFormat(" and S.UserID = {0} ", userID);
                    if (whereClause.Length > 0) whereClause.Remove(0, 5);

                    sqlCommand.Parameters.Add("@PageIndex", SqlDbType.Int).Value = pageIndex - 1;
                    sqlCommand.Parameters.Add("@PageSize", SqlDbType.Int).Value = pageSize;
                    sqlCommand.Parameters.Add("@FromClause", SqlDbType.VarChar, 1024).Value = fromClause.ToString();
                    sqlCommand.Parameters.Add("@SelectFields", SqlDbType.VarChar, 512).Value = "S.ScreenID";
                    sqlCommand.Parameters.Add("@WhereClause", SqlDbType.NVarChar, 4000).Value = whereClause.ToString();
                    sqlCommand.Parameters.Add("@SortField", SqlDbType.VarChar, 256).Value = "S.ScreenID";
                    sqlCommand.Parameters.Add("@SortFieldIsDesc", SqlDbType.Bit).Value = true;
                    sqlCommand.Parameters.Add("@ReturnRecordCount", SqlDbType.Bit).Value = true;
                    sqlCommand.Parameters.Add("@MaxRecords", SqlDbType.Int).Value = maxRecords;
                    sqlCommand.Parameters.Add("@TotalRecords", SqlDbType.Int).Direction = ParameterDirection.Output;
                    sqlCommand.Parameters.Add("@ReverseOrder", SqlDbType.Bit).Direction = ParameterDirection.Output;

                    List<int> keys = new List<int>();
                    conn.Open();
                    using (SqlDataReader dr = sqlCommand.ExecuteReader(CommandBehavior.CloseConnection))
                    {
                        while (dr.Read())
                        {
                            keys.Add(Convert.ToInt32(dr["ScreenID"]));
                        }
                        dr.Close();
                    }
                    int totalRecords = Convert.ToInt32(sqlCommand.Parameters["@TotalRecords"].Value);
                    bool reverse = Convert.ToBoolean(sqlCommand.Parameters["@ReverseOrder"].Value);
                    conn.Close();

                    if (reverse) keys.Reverse();
                    BlockPagingID pagingID = new BlockPagingID(keys, totalRecords);
                    return pagingID;
                }
            }
        }

        /// <summary>
        /// Returns the thread IDs placed on a screen, in their placement order, as one page with
        /// the total count.
        /// </summary>
        public override BlockPagingID GetThreadIDsOfScreen(int screenID, bool readFromWriteDB, int maxRecords, int pageSize, int pageIndex)
        {
            using (SqlConnection conn = readFromWriteDB ? GetWritableConnection() : GetReadOnlyConnection())
            {
                using (SqlCommand sqlCommand = new SqlCommand(databaseOwner + ".pribenix_Common_GetPagingRecords", conn))
                {
                    sqlCommand.CommandType = CommandType.StoredProcedure;

                    StringBuilder fromClause = new StringBuilder();
                    StringBuilder whereClause = new StringBuilder();

                    fromClause.AppendFormat("{0}.pribenix_MicroBlogsOfScreens MS with (nolock)", databaseOwner);

                    // A screenID of zero or below adds no condition, which pages the items of
                    // every screen together.
                    if (screenID > 0) whereClause.AppendFormat(" and MS.ScreenID = {0} ", screenID);
                    if (whereClause.Length > 0) whereClause.Remove(0, 5);

                    sqlCommand.Parameters.Add("@PageIndex", SqlDbType.Int).Value = pageIndex - 1;
                    sqlCommand.Parameters.Add("@PageSize", SqlDbType.Int).Value = pageSize;
                    sqlCommand.Parameters.Add("@FromClause", SqlDbType.VarChar, 1024).Value = fromClause.ToString();
                    sqlCommand.Parameters.Add("@SelectFields", SqlDbType.VarChar, 512).Value = "MS.ThreadID";
                    sqlCommand.Parameters.Add("@WhereClause", SqlDbType.NVarChar, 4000).Value = whereClause.ToString();
                    // The sort field includes a trailing space, and it is ItemID rather than the
                    // selected ThreadID, so order follows the item sequence on the screen.
                    sqlCommand.Parameters.Add("@SortField", SqlDbType.VarChar, 256).Value = "MS.ItemID ";
                    // Ascending here, unlike every other listing, so the earliest placed item
                    // comes first.
                    sqlCommand.Parameters.Add("@SortFieldIsDesc", SqlDbType.Bit).Value = false;
                    sqlCommand.Parameters.Add("@ReturnRecordCount", SqlDbType.Bit).Value = true;
                    sqlCommand.Parameters.Add("@MaxRecords", SqlDbType.Int).Value = maxRecords;
                    sqlCommand.Parameters.Add("@TotalRecords", SqlDbType.Int).Direction = ParameterDirection.Output;
                    sqlCommand.Parameters.Add("@ReverseOrder", SqlDbType.Bit).Direction = ParameterDirection.Output;

                    List<int> keys = new List<int>();
                    conn.Open();
                    using (SqlDataReader dr = sqlCommand.ExecuteReader(CommandBehavior.CloseConnection))
                    {
                        while (dr.Read())
                        {
                            keys.Add(Convert.ToInt32(dr["ThreadID"]));
                        }
                        dr.Close();
                    }
                    int totalRecords = Convert.ToInt32(sqlCommand.Parameters["@TotalRecords"].Value);
                    bool reverse = Convert.ToBoolean(sqlCommand.Parameters["@ReverseOrder"].Value);
                    conn.Close();

                    if (reverse) keys.Reverse();
                    BlockPagingID pagingID = new BlockPagingID(keys, totalRecords);
                    return pagingID;
                }
            }
        }

        /// <summary>
        /// Returns one page of favorite thread IDs for a screen, optionally limited to one serial
        /// number, newest thread first.
        /// </summary>
        public override BlockPagingID GetThreadIDsOfScreenFavorite(int screenID, int serialNumber, int maxRecords, int pageSize, int pageIndex)
        {
            using (SqlConnection conn = GetWritableConnection())
            {
                using (SqlCommand sqlCommand = new SqlCommand(databaseOwner + ".pribenix_Common_GetPagingRecords", conn))
                {
                    sqlCommand.CommandType = CommandType.StoredProcedure;
                    StringBuilder fromClause = new StringBuilder();
                    StringBuilder whereClause = new StringBuilder();

                    fromClause.AppendFormat("{0}.pribenix_MicroBlogScreenFavorites F with (nolock)", databaseOwner);

                    if (screenID > 0) whereClause.AppendFormat(" and F.ScreenID = {0} ", screenID);
                    // A serialNumber of zero or below adds no condition, so favorites under every
                    // serial number are included.
                    if (serialNumber > 0) whereClause.AppendFormat(" and F.serialNumber = {0} ", serialNumber);
                    
                    if (whereClause.Length > 0) whereClause.Remove(0, 5);

                    sqlCommand.Parameters.Add("@PageIndex", SqlDbType.Int).Value = pageIndex - 1;
                    sqlCommand.Parameters.Add("@PageSize", SqlDbType.Int).Value = pageSize;
                    sqlCommand.Parameters.Add("@FromClause", SqlDbType.VarChar, 1024).Value = fromClause.ToString();
                    sqlCommand.Parameters.Add("@SelectFields", SqlDbType.VarChar, 512).Value = "F.ThreadID";
                    sqlCommand.Parameters.Add("@WhereClause", SqlDbType.NVarChar, 4000).Value = whereClause.ToString();
                    sqlCommand.Parameters.Add("@SortField", SqlDbType.VarChar, 256).Value = "F.ThreadID";
                    sqlCommand.Parameters.Add("@SortFieldIsDesc", SqlDbType.Bit).Value = true;
                    sqlCommand.Parameters.Add("@ReturnRecordCount", SqlDbType.Bit).Value = true;
                    sqlCommand.Parameters.Add("@MaxRecords", SqlDbType.Int).Value = maxRecords;
                    sqlCommand.Parameters.Add("@TotalRecords", SqlDbType.Int).Direction = ParameterDirection.Output;
                    sqlCommand.Parameters.Add("@ReverseOrder", SqlDbType.Bit).Direction = ParameterDirection.Output;

                    List<int> keys = new List<int>();
                    conn.Open();
                    using (SqlDataReader dr = sqlCommand.ExecuteReader(CommandBehavior.CloseConnection))
                    {
                        while (dr.Read())
                        {
                            keys.Add(Convert.ToInt32(dr["ThreadID"]));
                        }
                        dr.Close();
                    }
                    int totalRecords = Convert.ToInt32(sqlCommand.Parameters["@TotalRecords"].Value);
                    bool reverse = Convert.ToBoolean(sqlCommand.Parameters["@ReverseOrder"].Value);
                    conn.Close();

                    if (reverse) keys.Reverse();
                    BlockPagingID pagingID = new BlockPagingID(keys, totalRecords);
                    return pagingID;
                }
            }
        }

        /// <summary>
        /// Creates a follow of ItemID by UserID and copies the generated FollowID and a local
        /// creation time onto the object. A DBNull output leaves both unchanged.
        /// </summary>
        public override void CreateFollow(MicroBlogFollow follow)
        {
            using (SqlConnection conn = GetWritableConnection())
            {
                SqlCommand sqlCommand = new SqlCommand(databaseOwner + ".pribenix_MicroBlogFollow_CreateDelete", conn);
                sqlCommand.CommandType = CommandType.StoredProcedure;
                sqlCommand.Parameters.Add("@Action", SqlDbType.Int).Value = (int)DataProviderAction.Create;
                sqlCommand.Parameters.Add("@FollowID", SqlDbType.Int).Direction = ParameterDirection.Output;
                sqlCommand.Parameters.Add("@UserID", SqlDbType.Int).Value = follow.UserID;
                sqlCommand.Parameters.Add("@ItemID", SqlDbType.Int).Value = follow.ItemID;
                conn.Open();
                sqlCommand.ExecuteNonQuery();
                conn.Close();
                try
                {
                    follow.FollowID = (int)sqlCommand.Parameters["@FollowID"].Value;
                    follow.DateCreated = DateTime.Now;
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Deletes a follow by its own FollowID, not by the user/item pair.
        /// </summary>
        public override void DeleteFollow(int followID)
        {
            using (SqlConnection conn = GetWritableConnection())
            {
                SqlCommand sqlCommand = new SqlCommand(databaseOwner + ".pribenix_MicroBlogFollow_CreateDelete", conn);
                sqlCommand.CommandType = CommandType.StoredProcedure;
                sqlCommand.Parameters.Add("@Action", SqlDbType.Int).Value = (int)DataProviderAction.Delete;
                sqlCommand.Parameters.Add("@FollowID", SqlDbType.Int).Value = followID;
                conn.Open();
                sqlCommand.ExecuteNonQuery();
                conn.Close();
            }
        }

        /// <summary>
        /// Returns the follow mapped from the first row, or null when none is found.
        /// </summary>
        public override MicroBlogFollow GetFollow(int followID)
        {
            using (SqlConnection conn = GetReadOnlyConnection())
            {
                SqlCommand sqlCommand = new SqlCommand(databaseOwner + ".pribenix_MicroBlogFollow_Get", conn);
                sqlCommand.CommandType = CommandType.StoredProcedure;
                sqlCommand.Parameters.Add("@FollowID", SqlDbType.Int).Value = followID;
                MicroBlogFollow follow = null;
                conn.Open();
                using (SqlDataReader dr = sqlCommand.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    if (dr.Read())
                    {
                       follow = PopulateMicroBlogFollowFromIDataReader(dr);
                    }
                    dr.Close();
                }
                sqlCommand.Dispose();
                conn.Close();
                return follow;
            }
        }

        /// <summary>
        /// Returns follow IDs, not followed user IDs, of the accounts the user follows, newest
        /// follow first. A category filter works as in the timeline query.
        /// </summary>
        public override BlockPagingID GetFollowUserIDs(int userID, int? categoryID, int maxRecords, int pageSize, int pageIndex)
        {
            using (SqlConnection conn = GetReadOnlyConnection())
            {
                using (SqlCommand sqlCommand = new SqlCommand(databaseOwner + ".pribenix_Common_GetPagingRecords", conn))
                {
                    sqlCommand.CommandType = CommandType.StoredProcedure;

                    StringBuilder fromClause = new StringBuilder();
                    StringBuilder whereClause = new StringBuilder();

                    fromClause.AppendFormat("{0}.pribenix_MicroBlogFollows F with (nolock)", databaseOwner);
                    whereClause.AppendFormat(" and F.UserID = {0} ", userID); 
                    // A null category means no join. A positive value inner-joins and keeps
                    // follows in that category, and zero or below left-joins and keeps only
                    // follows in no category.
                    if (categoryID != null)
                    {
                        if (categoryID.Value > 0)
                        {
                            fromClause.AppendFormat(" inner join {0}.pribenix_MicroBlogFollowsInUserCategories C with (nolock) on F.FollowID = C.ItemID ", databaseOwner);
                            whereClause.AppendFormat(" and C.CategoryID = {0} ", categoryID.Value);
                        }
                        else
                        {
                            // With the left join, a follow in no category gets a null CategoryID,
                            // which the condition below keeps.
                            fromClause.AppendFormat(" left join {0}.pribenix_MicroBlogFollowsInUserCategories C with (nolock) on F.FollowID = C.ItemID ", databaseOwner);
                            whereClause.AppendFormat(" and C.CategoryID is null ");
                        }
                    }
                    if (whereClause.Length > 0) whereClause.Remove(0, 5);

                    // Like GetCommentIDsOfThread, pageIndex is passed unshifted and the page size
                    // sent is maxRecords.
                    sqlCommand.Parameters.Add("@PageIndex", SqlDbType.Int).Value = pageIndex;
                    sqlCommand.Parameters.Add("@PageSize", SqlDbType.Int).Value = maxRecords;
                    sqlCommand.Parameters.Add("@FromClause", SqlDbType.VarChar, 1024).Value = fromClause.ToString();
                    sqlCommand.Parameters.Add("@SelectFields", SqlDbType.VarChar, 512).Value = "F.FollowID";
                    sqlCommand.Parameters.Add("@WhereClause", SqlDbType.NVarChar, 4000).Value = whereClause.ToString();
                    sqlCommand.Parameters.Add("@SortField", SqlDbType.VarChar, 256).Value = "F.FollowID";
                    sqlCommand.Parameters.Add("@SortFieldIsDesc", SqlDbType.Bit).Value = true;
                    sqlCommand.Parameters.Add("@ReturnRecordCount", SqlDbType.Bit).Value = true;
                    sqlCommand.Parameters.Add("@MaxRecords", SqlDbType.Int).Value = maxRecords;
                    sqlCommand.Parameters.Add("@TotalRecords", SqlDbType.Int).Direction = ParameterDirection.Output;
                    sqlCommand.Parameters.Add("@ReverseOrder", SqlDbType.Bit).Direction = ParameterDirection.Output;

                    List<int> keys = new List<int>();
                    conn.Open();
                    using (SqlDataReader dr = sqlCommand.ExecuteReader(CommandBehavior.CloseConnection))
                    {
                        while (dr.Read())
                        {
                            keys.Add(Convert.ToInt32(dr["FollowID"]));
                        }
                        dr.Close();
                    }
                    int totalRecords = Convert.ToInt32(sqlCommand.Parameters["@TotalRecords"].Value);
                    bool reverse = Convert.ToBoolean(sqlCommand.Parameters["@ReverseOrder"].Value);
                    conn.Close();

                    if (reverse) keys.Reverse();
                    BlockPagingID pagingID = new BlockPagingID(keys, totalRecords);
                    return pagingID;
                }
            }
        }

        /// <summary>
        /// Returns the follow IDs whose followed item is itemID, that is, the follow records of its
        /// followers, newest first.
        /// </summary>
        public override BlockPagingID GetFollowerIDs(int itemID, int maxRecords, int pageSize, int pageIndex)
        {
            using (SqlConnection conn = GetReadOnlyConnection())
            {
                using (SqlCommand sqlCommand = new SqlCommand(databaseOwner + ".pribenix_Common_GetPagingRecords", conn))
                {
                    sqlCommand.CommandType = CommandType.StoredProcedure;

                    StringBuilder fromClause = new StringBuilder();
                    StringBuilder whereClause = new StringBuilder();

                    fromClause.AppendFormat("{0}.pribenix_MicroBlogFollows F with (nolock)", databaseOwner);
                    // The item condition is always present, so the WHERE text always reduces to
                    // "F.ItemID = n ".
                    whereClause.AppendFormat(" and F.ItemID = {0} ", itemID);
                    
                    if (whereClause.Length > 0) whereClause.Remove(0, 5);

                    sqlCommand.Parameters.Add("@PageIndex", SqlDbType.Int).Value = pageIndex;
                    sqlCommand.Parameters.Add("@PageSize", SqlDbType.Int).Value = maxRecords;
                    sqlCommand.Parameters.Add("@FromClause", SqlDbType.VarChar, 1024).Value = fromClause.ToString();
                    sqlCommand.Parameters.Add("@SelectFields", SqlDbType.VarChar, 512).Value = "F.FollowID";
                    sqlCommand.Parameters.Add("@WhereClause", SqlDbType.NVarChar, 4000).Value = whereClause.ToString();
                    sqlCommand.Parameters.Add("@SortField", SqlDbType.VarChar, 256).Value = "F.FollowID";
                    sqlCommand.Parameters.Add("@SortFieldIsDesc", SqlDbType.Bit).Value = true;
                    sqlCommand.Parameters.Add("@ReturnRecordCount", SqlDbType.Bit).Value = true;
                    sqlCommand.Parameters.Add("@MaxRecords", SqlDbType.Int).Value = maxRecords;
                    sqlCommand.Parameters.Add("@TotalRecords", SqlDbType.Int).Direction = ParameterDirection.Output;
                    sqlCommand.Parameters.Add("@ReverseOrder", SqlDbType.Bit).Direction = ParameterDirection.Output;

                    List<int> keys = new List<int>();
                    conn.Open();
                    using (SqlDataReader dr = sqlCommand.ExecuteReader(CommandBehavior.CloseConnection))
                    {
                        while (dr.Read())
                        {
                            keys.Add(Convert.ToInt32(dr["FollowID"]));
                        }
                        dr.Close();
                    }
                    int totalRecords = Convert.ToInt32(sqlCommand.Parameters["@TotalRecords"].Value);
                    bool reverse = Convert.ToBoolean(sqlCommand.Parameters["@ReverseOrder"].Value);
                    conn.Close();

                    if (reverse) keys.Reverse();
                    BlockPagingID pagingID = new BlockPagingID(keys, totalRecords);
                    return pagingID;
                }
            }
        }

        /// <summary>
        /// Builds a map from each followed item ID to the follow ID that links it to the user,
        /// which lets callers look up the follow record for an item.
        /// </summary>
        public override Dictionary<int,int> GetItemIDsWithIdentityOfUserID(int userID)
        {
            using (SqlConnection conn = GetReadOnlyConnection())
            {
                Dictionary<int, int> itemIDs = new Dictionary<int, int>();
                SqlCommand sqlCommand = new SqlCommand(databaseOwner + ".pribenix_MicroBlogFollow_GetItemIDsWithIdentityOfUserID", conn);
                sqlCommand.CommandType = CommandType.StoredProcedure;
                sqlCommand.Parameters.Add("@UserID", SqlDbType.Int).Value = userID;
                conn.Open();
                using (SqlDataReader dr = sqlCommand.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    while (dr.Read())
                    {
                        int itemID = Convert.ToInt32(dr["ItemID"]);
                        // The indexer overwrites, so a second follow of the same item keeps the
                        // follow ID read last.
                        itemIDs[itemID] = Convert.ToInt32(dr["FollowID"]);
                    }
                    dr.Close();
                }
                conn.Close();
                return itemIDs;
            }
        }

        /// <summary>
        /// Loads all of a user's follows, then attaches their category IDs from a second result set
        /// of the same call. Both result sets must come back in this order.
        /// </summary>
        public override List<MicroBlogSimpleFollow> GetSimpleFollows(int userID, bool readFromWriteDB)
        {
            using (SqlConnection conn = readFromWriteDB ? GetWritableConnection() : GetReadOnlyConnection())
            {
                SqlCommand sqlCommand = new SqlCommand(databaseOwner + ".pribenix_MicroBlogSimpleFollows_GetAll", conn);
                sqlCommand.CommandType = CommandType.StoredProcedure;
                sqlCommand.Parameters.Add("@UserID", SqlDbType.Int).Value = userID;
                conn.Open();
                List<MicroBlogSimpleFollow> microBlogSimpleFollows = new List<MicroBlogSimpleFollow>();
                using (SqlDataReader dr = sqlCommand.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    while (dr.Read())
                    {
                        // The first result set holds one row per follow, each mapped by
                        // PopulateMicroBlogSimpleFollowFromIDataReader.
                        microBlogSimpleFollows.Add(PopulateMicroBlogSimpleFollowFromIDataReader(dr));
                    }
                    // NextResult moves the reader to the second result set; when the procedure
                    // returns only one set, no categories are attached.
                    if (dr.NextResult())
                    {
                        if (microBlogSimpleFollows != null)
                        {
                            while (dr.Read())
                            {
                                // Each row in the second set is a FollowID/CategoryID pair, and
                                // the category is added to every follow with that ID. For example,
                                // rows (5,2) and (5,9) give follow 5 the categories 2 and 9, while
                                // pairs for unknown follow IDs are skipped.
                                microBlogSimpleFollows.Where(n => n.FollowID == Convert.ToInt32(dr["FollowID"])).ToList().ForEach(p => p.CategoryIDs.Add(Convert.ToInt32(dr["CategoryID"])));
                            }
                        }
                    }
                }
                sqlCommand.Clone();
                conn.Close();
                return microBlogSimpleFollows;
            }
        }

        /// <summary>
        /// Removes the user's microblog data through one procedure call; what that covers is
        /// decided by the procedure.
        /// </summary>
        public override void DeleteUser(int userID)
        {
             using (SqlConnection conn = GetWritableConnection())
            {
                SqlCommand sqlCommand = new SqlCommand(databaseOwner + ".pribenix_MicroBlog_DeleteUser", conn);
                sqlCommand.CommandType = CommandType.StoredProcedure;
                sqlCommand.Parameters.Add("@UserID", SqlDbType.Int).Value = userID;
                conn.Open();
                sqlCommand.ExecuteNonQuery();
                conn.Close();
            }
        }

        /// <summary>
        /// Fetches three moderation counters through output parameters in one call and returns them
        /// keyed by MicroBlogManageableCounts.
        /// </summary>
        public override Dictionary<MicroBlogManageableCounts, int> GetManageableCounts()
        {
            using (SqlConnection conn = GetReadOnlyConnection())
            {
                SqlCommand sqlCommand = new SqlCommand(databaseOwner + ".pribenix_MicroBlogManageableCounts_Get", conn);
                sqlCommand.CommandType = CommandType.StoredProcedure;
                sqlCommand.Parameters.Add("@PendingThreadCount", SqlDbType.Int).Direction = ParameterDirection.Output;
                sqlCommand.Parameters.Add("@AgainThreadCount", SqlDbType.Int).Direction = ParameterDirection.Output;
                sqlCommand.Parameters.Add("@PendingCommentCount", SqlDbType.Int).Direction = ParameterDirection.Output;
                Dictionary<MicroBlogManageableCounts, int> counts = new Dictionary<MicroBlogManageableCounts, int>();
                conn.Open();
                // ExecuteNonQuery is enough because the procedure returns its results only through
                // output parameters, which are filled once it completes.
                sqlCommand.ExecuteNonQuery();
                conn.Close();
                // The outputs stay readable on the command after the connection closes, so the
                // dictionary is built after Close.
                counts[MicroBlogManageableCounts.PendingThreadCount] = Convert.ToInt32(sqlCommand.Parameters["@PendingThreadCount"].Value);
                counts[MicroBlogManageableCounts.AgainThreadCount] = Convert.ToInt32(sqlCommand.Parameters["@AgainThreadCount"].Value);
                counts[MicroBlogManageableCounts.PendingCommentCount] = Convert.ToInt32(sqlCommand.Parameters["@PendingCommentCount"].Value);
                return counts;
            }
        }
        /// <summary>
        /// Persists queued play counts, where each dictionary key is a screen item ID and each
        /// value is the count to add for it.
        /// </summary>
        public override void SaveScreenPlayCounterQueue(Dictionary<int,int> playCounts)
        {
            using (SqlConnection conn = GetWritableConnection())
            {
                SqlCommand sqlCommand = new SqlCommand(databaseOwner + ".pribenix_MicroBlogScreenPalyItem_Add", conn);
                sqlCommand.CommandType = CommandType.StoredProcedure;
                sqlCommand.Parameters.Add("@ItemID", SqlDbType.Int);
                sqlCommand.Parameters.Add("@PlayCount", SqlDbType.Int);
                conn.Open();
                // One call per entry on a shared connection and command. An empty dictionary makes
                // no calls, and entries sent before a failure stay applied.
                foreach(KeyValuePair<int,int> playCount in playCounts)
                {
                    sqlCommand.Parameters["@ItemID"].Value = playCount.Key;
                    sqlCommand.Parameters["@PlayCount"].Value = playCount.Value;
                    sqlCommand.ExecuteNonQuery();
                }
                conn.Close();
            }
        }        
    }
}

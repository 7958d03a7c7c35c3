/*
 * Stores and reads MiniBlog users, threads, comments and topics through SQL Server stored
 * procedures, and returns ID lists for the paged listings. Every method creates, opens and
 * disposes its own connection. Writes, admin listings and auto-creating lookups use the writable
 * connection string; ordinary reads use the read-only one. The listing methods build FROM and
 * WHERE text, starting each condition with " and ". They strip the first prefix, hand the text to
 * a shared paging procedure, and wrap the returned IDs in a BlockPagingID. Create methods copy the
 * generated ID from an output parameter back into the entity they were given.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;

using DalroNia.Utils;
using DalroNia.Common;

namespace DalroNia.MiniBlog
{
    /// <summary>
    /// Overrides the abstract MiniBlogDataProvider members. After construction it holds only three
    /// strings, and all other state, such as connections, commands, readers and lists, is local to
    /// each call.
    /// </summary>
    public class SqlMiniBlogDataProvider : MiniBlogDataProvider
    {
        /// <summary>
        /// Schema prefix placed with a dot before every procedure and table name. For example,
        /// "dbo" gives "dbo.pribenix_MiniBlogThread_Get". The constructor overwrites this default
        /// with its argument.
        /// </summary>
        string databaseOwner = "dbo";
        /// <summary>
        /// Used by every method that changes data, by the three admin listings, by GetUserData when
        /// auto-creating, and by GetThreadIDs when readFromWriteDB is true.
        /// </summary>
        string writableConnectionString = null;
        /// <summary>
        /// Used by lookups and listings that do not ask for the writable database.
        /// </summary>
        string readOnlyConnectionString = null;

        /// <summary>
        /// Stores the three values as given, without checks. A malformed connection string only
        /// shows up when a method first builds a connection from it.
        /// </summary>
        public SqlMiniBlogDataProvider(string databaseOwner,string writableConnectionString,string readOnlyConnectionString) 
        {
            this.databaseOwner = databaseOwner;
            this.writableConnectionString = writableConnectionString;
            this.readOnlyConnectionString = readOnlyConnectionString;
        }

        #region private methods

        /// <summary>
        /// Builds a connection for the writable database but does not open it; the caller opens it
        /// and disposes it. Any exception from the SqlConnection constructor, such as the
        /// ArgumentException raised for a malformed string, is replaced by a PRIBENIXException of
        /// the data-provider type. Its message includes the connection string text.
        /// </summary>
        private SqlConnection GetWritableConnection()
        {
            try
            {
                return new SqlConnection(this.writableConnectionString);
            }
            catch
            {
                throw new PRIBENIXException(ExceptionTypes.Instance().DataProvider(),
                    String.Format("SQL Connection String {0} is invalid.", this.writableConnectionString));
            }
        }

        /// <summary>
        /// Read-only counterpart of GetWritableConnection, with the same replacement of
        /// construction failures by a PRIBENIXException that names the read-only string.
        /// </summary>
        private SqlConnection GetReadOnlyConnection()
        {
            try
            {
                return new SqlConnection(this.readOnlyConnectionString);
            }
            catch
            {
                throw new PRIBENIXException(ExceptionTypes.Instance().DataProvider(),
                    String.Format("SQL Connection String {0} is invalid.", this.readOnlyConnectionString));
            }
        }

        /// <summary>
        /// Prepares free text for a LIKE pattern that sits inside a single-quoted T-SQL literal.
        /// Doubling quotes keeps the literal from ending early, and bracketing '[', '%' and '_'
        /// makes LIKE match them as plain characters. '[' is replaced before '%' and '_' so the
        /// brackets added for those are not escaped a second time. Example: "50%_a'b" becomes
        /// "50[%][_]a''b". A null value throws, which is why every caller tests with
        /// String.IsNullOrEmpty first.
        /// </summary>
        private static string EscapeLikeLiteral(string value)
        {
            return value.Replace("'", "''").Replace("[", "[[]").Replace("%", "[%]").Replace("_", "[_]");
        }

        #endregion

        #region MiniBlogUserData
        /// <summary>
        /// Returns the mapped user data row. When the procedure yields no row, it returns a new
        /// MiniBlogUserData with default values, so callers never receive null.
        /// </summary>
        public override MiniBlogUserData GetUserData(int ownerUserID, bool autoCreateIfNotExists)
        {
            SqlConnection dataConnection = null;
            // With auto-creation the procedure receives @IsAutoCreate=1 and may insert a row, so
            // that path needs the writable database. A plain lookup goes to the read-only
            // database.
            if (autoCreateIfNotExists) dataConnection = GetWritableConnection();
            else dataConnection = GetReadOnlyConnection();

            // The using block disposes the connection even when the procedure or the row mapping
            // throws. The return inside it still runs that disposal.
            using (dataConnection)
            {
                SqlCommand dataCommand = new SqlCommand(this.databaseOwner + ".pribenix_MiniBlogUserData_Get", dataConnection);
                dataCommand.CommandType = CommandType.StoredProcedure;

                dataCommand.Parameters.Add("@UserID", SqlDbType.Int).Value = ownerUserID;
                dataCommand.Parameters.Add("@IsAutoCreate", SqlDbType.Bit).Value = autoCreateIfNotExists;

                MiniBlogUserData userData = new MiniBlogUserData();
                dataConnection.Open();
                // CloseConnection closes the connection as soon as the reader is closed. The later
                // explicit Close then does nothing, because closing an already closed
                // SqlConnection has no effect.
                using (SqlDataReader dr = dataCommand.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    // Only the first row is mapped; further rows, if any, are ignored.
                    if (dr.Read())
                    {
                        userData = PopulateMiniBlogUserDataFromIDataReader(dr);
                    }

                    dr.Close();
                }

                dataCommand.Dispose();
                dataConnection.Close();

                return userData;
            }
        }

        /// <summary>
        /// Returns one block of at most maxRecords user IDs taken from the MiniBlog user data
        /// table. pageSize and pageIndex are accepted but not sent to the procedure, and no total
        /// count is requested.
        /// </summary>
        public override BlockPagingID GetUserIDs(UserDataSortBy sortBy, int maxRecords, int pageSize, int pageIndex)
        {
            using (SqlConnection dataConnection = GetReadOnlyConnection())
            {
                // The WithNotIn paging procedure takes a complete ORDER BY text plus a unique
                // field, unlike pribenix_Common_GetPagingRecords, which takes one sort column and
                // a descending flag.
                SqlCommand dataCommand = new SqlCommand(this.databaseOwner + ".pribenix_Common_GetPagingRecordsWithNotIn", dataConnection);
                dataCommand.CommandType = CommandType.StoredProcedure;

                StringBuilder fromClaue = new StringBuilder();
                StringBuilder whereClause = new StringBuilder();

                fromClaue.AppendFormat("{0}.pribenix_MiniBlogUserDatas U with (nolock)", this.databaseOwner);

                // Every branch of the switch below yields the same text, so users are always
                // ordered by their MostRecentThreadID, highest first.
                string orderByClause = " U.MostRecentThreadID desc ";
                switch (sortBy)
                {
                    case UserDataSortBy.DateCreated:
                        orderByClause = " U.MostRecentThreadID desc ";
                        break;
                    
                    default:
                        orderByClause = " U.MostRecentThreadID desc ";
                        break;
                    
                }

                // All builders here begin each condition with " and ", which is five characters,
                // so removing the first five characters turns the first condition into the head of
                // the WHERE text. Here nothing is appended, so the test is false and an empty
                // WHERE text is sent.
                if (whereClause.Length > 0) whereClause.Remove(0, 5);

                // Page index 0 with page size maxRecords asks for a single block holding at most
                // maxRecords rows; later pages are never requested.
                dataCommand.Parameters.Add("@PageIndex", SqlDbType.Int).Value = 0;
                dataCommand.Parameters.Add("@PageSize", SqlDbType.Int).Value = maxRecords;
                dataCommand.Parameters.Add("@FromClause", SqlDbType.VarChar, 1024).Value = fromClaue.ToString();
                dataCommand.Parameters.Add("@SelectFields", SqlDbType.VarChar, 512).Value = "U.UserID";
                dataCommand.Parameters.Add("@WhereClause", SqlDbType.NVarChar, 4000).Value = whereClause.ToString();
                dataCommand.Parameters.Add("@OrderByClause", SqlDbType.VarChar, 256).Value = orderByClause;

                dataCommand.Parameters.Add("@UniqueField", SqlDbType.VarChar, 512).Value = "U.UserID";
                // Because no count is requested, @TotalRecords exists only as a declared output
                // that this method does not read. The BlockPagingID is built from the IDs alone.
                dataCommand.Parameters.Add("@ReturnRecordCount", SqlDbType.Bit).Value = false;
                dataCommand.Parameters.Add("@MaxRecords", SqlDbType.Int).Value = maxRecords;
                dataCommand.Parameters.Add("@TotalRecords", SqlDbType.Int).Direction = ParameterDirection.Output;

                List<int> threadIDs = new List<int>();

                dataConnection.Open();

                using (SqlDataReader dr = dataCommand.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    while (dr.Read())
                    {
                        // Each row contributes its UserID column, in the order the procedure
                        // returns the rows.
                        threadIDs.Add(Convert.ToInt32(dr["UserID"]));
                    }

                    dr.Close();
                }

                dataConnection.Close();

                BlockPagingID pagingID = new BlockPagingID(threadIDs);

                return pagingID;
            }
        }

        #endregion

        #region MiniBlogThread

        /// <summary>
        /// Inserts the thread, then writes the database-assigned ID and a creation time back into
        /// the passed object. Nothing is returned, so the caller reads the results from its own
        /// object.
        /// </summary>
        public override void CreateThread(MiniBlogThread thread)
        {
            using (SqlConnection dataConnection = GetWritableConnection())
            {
                SqlCommand dataCommand = new SqlCommand(this.databaseOwner + ".pribenix_MiniBlogThread_Create", dataConnection);
                dataCommand.CommandType = CommandType.StoredProcedure;

                // Output parameter that the procedure fills with the new thread's ID. It can be
                // read only after ExecuteNonQuery has completed.
                dataCommand.Parameters.Add("@ThreadID", SqlDbType.Int).Direction = ParameterDirection.Output;

                dataCommand.Parameters.Add("@OriginalThreadID", SqlDbType.Int).Value = thread.OriginalThreadID;
                dataCommand.Parameters.Add("@ForwardedThreadID", SqlDbType.Int).Value = thread.ForwardedThreadID;
                dataCommand.Parameters.Add("@OwnerUserID", SqlDbType.Int).Value = thread.OwnerUserID;
                dataCommand.Parameters.Add("@Author", SqlDbType.NVarChar, 64).Value = thread.Author;
                dataCommand.Parameters.Add("@Body", SqlDbType.NVarChar, 4000).Value = thread.Body;
                // Enum properties are sent as their integer values, so the stored numbers follow
                // the enum member values; renumbering an enum changes what is written.
                dataCommand.Parameters.Add("@AuditingStatus", SqlDbType.Int).Value = (int)thread.AuditingStatus;
                dataCommand.Parameters.Add("@PostMode", SqlDbType.Int).Value = (int)thread.PostMode;
                dataCommand.Parameters.Add("@PostSource", SqlDbType.NVarChar, 64).Value = thread.PostSource;
                dataCommand.Parameters.Add("@MiniBlogTypes", SqlDbType.Int).Value = (int)thread.MiniBlogTypes;

                dataConnection.Open();
                dataCommand.ExecuteNonQuery();
                dataConnection.Close();

                // If the output value is not a boxed int, for example DBNull, the cast throws. The
                // empty catch then leaves ThreadID and DateCreated unchanged, while the inserted
                // row stays in the database.
                try
                {
                    thread.ThreadID = (int)dataCommand.Parameters["@ThreadID"].Value;
                    // DateCreated comes from this machine's clock at the moment of return, not
                    // from the value stored in the database row.
                    thread.DateCreated = DateTime.Now;
                }
                catch { }
            }
        }

        /// <summary>
        /// Runs the delete procedure for one thread ID and reads no result.
        /// </summary>
        public override void DeleteThread(int threadID)
        {
            using (SqlConnection dataConnection = GetWritableConnection())
            {
                SqlCommand dataCommand = new SqlCommand(this.databaseOwner + ".pribenix_MiniBlogThread_Delete", dataConnection);
                dataCommand.CommandType = CommandType.StoredProcedure;

                dataCommand.Parameters.Add("@ThreadID", SqlDbType.Int).Value = threadID;

                dataConnection.Open();
                dataCommand.ExecuteNonQuery();
                dataConnection.Close();
            }
        }

        /// <summary>
        /// Sets the same auditing status on each listed thread, with one procedure call per ID over
        /// a single open connection. There is no enclosing transaction, so an exception partway
        /// leaves the earlier IDs updated. An empty list opens and closes the connection with no
        /// calls, and a duplicate ID is simply updated again.
        /// </summary>
        public override void UpdateThreadAuditingStatuses(List<int> threadIDs, AuditingStatuses auditingStatus)
        {
            using (SqlConnection dataConnection = GetWritableConnection())
            {
                SqlCommand dataCommand = new SqlCommand(this.databaseOwner + ".pribenix_MiniBlogThread_UpdateAuditingStatus", dataConnection);
                dataCommand.CommandType = CommandType.StoredProcedure;

                // Declared without a value; the loop assigns each ID before its call, so one
                // command object serves the whole list.
                dataCommand.Parameters.Add("@ThreadID", SqlDbType.Int);
                dataCommand.Parameters.Add("@AuditingStatus", SqlDbType.Int).Value = (int)auditingStatus;

                dataConnection.Open();
                foreach (int threadID in threadIDs)
                {
                    dataCommand.Parameters["@ThreadID"].Value = threadID;
                    dataCommand.ExecuteNonQuery();
                }
                dataConnection.Close();
            }
        }

        /// <summary>
        /// Sends the statistic kind as its integer value, together with the acting user and the
        /// followed user; the procedure decides what the counts are.
        /// </summary>
        public override void FollowStatistics(int userID, int followedUserID, FollowStatistics statistisc)
        {
            using (SqlConnection dataConnection = GetWritableConnection())
            {
                SqlCommand dataCommand = new SqlCommand(this.databaseOwner + ".pribenix_MiniBlogsFavorite_Statistisc", dataConnection);
                dataCommand.CommandType = CommandType.StoredProcedure;

                dataCommand.Parameters.Add("@Statistisc", SqlDbType.Int).Value = (int)statistisc;
                dataCommand.Parameters.Add("@UserID", SqlDbType.Int).Value = userID;
                dataCommand.Parameters.Add("@FollowedUserID", SqlDbType.Int).Value = followedUserID;

                dataConnection.Open();
                dataCommand.ExecuteNonQuery();
                dataConnection.Close();
            }
        }

        /// <summary>
        /// Returns the thread mapped from the first row, or null when the procedure returns no row.
        /// </summary>
        public override MiniBlogThread GetThread(int threadID)
        {
            using (SqlConnection dataConnection = GetReadOnlyConnection())
            {
                SqlCommand dataCommand = new SqlCommand(this.databaseOwner + ".pribenix_MiniBlogThread_Get", dataConnection);
                dataCommand.CommandType = CommandType.StoredProcedure;

                dataCommand.Parameters.Add("@ThreadID", SqlDbType.Int).Value = threadID;

                MiniBlogThread thread = null;

                dataConnection.Open();
                // CloseConnection ties the connection's lifetime to the reader, so the connection
                // closes when the reader does.
                using (SqlDataReader dr = dataCommand.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    if (dr.Read())
                    {
                        thread = PopulateMiniBlogThreadFromIDataReader(dr);
                    }

                    dr.Close();
                }

                dataCommand.Dispose();
                dataConnection.Close();
                return thread;
            }
        }

        /// <summary>
        /// Admin listing of thread IDs, one page at a time, with optional owner, auditing status
        /// and body keyword filters. It reads through the writable connection and returns the total
        /// count with the page. pageIndex is 1-based.
        /// </summary>
        public override BlockPagingID GetThreadIDsForAdmin(int userID, AuditingStatusesForDisplay? auditingStatusForDisplay, string bodyKeywords, int maxRecords, int pageSize, int pageIndex)
        {
            using (SqlConnection dataConnection = GetWritableConnection())
            {
                using (SqlCommand dataCommand = new SqlCommand(this.databaseOwner + ".pribenix_Common_GetPagingRecords", dataConnection))
                {
                    dataCommand.CommandType = CommandType.StoredProcedure;

                    // The NOLOCK table hint reads without waiting on row locks, so uncommitted
                    // rows can appear in the listing.
                    string fromClaue = String.Format("{0}.pribenix_MiniBlogThreads T with (nolock)", this.databaseOwner);
                    StringBuilder whereClause = new StringBuilder();
                    


                    // A userID of zero or below adds no owner filter, so threads of every owner
                    // are listed.
                    if (userID > 0)
                    {
                        whereClause.AppendFormat(" and T.OwnerUserID = {0} ", userID);
                    }

                    // Null skips the status filter. All, Default, WaitingRejected and Success
                    // match their own integer value exactly. Rejected and Gone match every status
                    // greater than their value, and any other value adds nothing.
                    if (auditingStatusForDisplay != null)
                    {
                        switch (auditingStatusForDisplay)
                        {
                            case AuditingStatusesForDisplay.All:
                            case AuditingStatusesForDisplay.Default:
                            case AuditingStatusesForDisplay.WaitingRejected:
                            case AuditingStatusesForDisplay.Success:
                                whereClause.AppendFormat(" and T.AuditingStatus={0} ",(int)auditingStatusForDisplay);
                                break;
                            case AuditingStatusesForDisplay.Rejected:
                            case AuditingStatusesForDisplay.Gone:
                                whereClause.AppendFormat(" and T.AuditingStatus > {0} ", (int)auditingStatusForDisplay);
                                break;
                            default:  
                                break;
                        }
                    }

                    // The keyword is escaped and wrapped as '%text%', so it matches anywhere in
                    // Body; for example, "a_b" becomes T.Body like '%a[_]b%'. Null or empty
                    // keywords add no condition.
                    if (!String.IsNullOrEmpty(bodyKeywords)) whereClause.AppendFormat(" and T.Body like '%{0}%' ", EscapeLikeLiteral(bodyKeywords));

                    // Example: with userID 7 and keyword "x", the text " and T.OwnerUserID = 7
                    // and T.Body like '%x%' " becomes "T.OwnerUserID = 7  and T.Body like '%x%' ".
                    // With no filters the text stays empty.
                    if (whereClause.Length > 0) whereClause.Remove(0, 5);

                    // Converts the caller's 1-based page number to the procedure's 0-based one, so
                    // page 1 is sent as 0 and page 3 as 2.
                    dataCommand.Parameters.Add("@PageIndex", SqlDbType.Int).Value = pageIndex - 1;
                    dataCommand.Parameters.Add("@PageSize", SqlDbType.Int).Value = pageSize;
                    dataCommand.Parameters.Add("@FromClause", SqlDbType.VarChar, 1024).Value = fromClaue;
                    dataCommand.Parameters.Add("@SelectFields", SqlDbType.VarChar, 512).Value = "T.ThreadID";
                    dataCommand.Parameters.Add("@WhereClause", SqlDbType.NVarChar, 4000).Value = whereClause.ToString();
                    dataCommand.Parameters.Add("@SortField", SqlDbType.VarChar, 256).Value = "T.ThreadID";
                    // Orders by thread ID, highest first.
                    dataCommand.Parameters.Add("@SortFieldIsDesc", SqlDbType.Bit).Value = true;
                    dataCommand.Parameters.Add("@ReturnRecordCount", SqlDbType.Bit).Value = true;
                    dataCommand.Parameters.Add("@MaxRecords", SqlDbType.Int).Value = maxRecords;
                    dataCommand.Parameters.Add("@TotalRecords", SqlDbType.Int).Direction = ParameterDirection.Output;
                    // The procedure sets this output to say whether it returned the rows in
                    // reversed order. The list is flipped afterwards to restore the requested
                    // order.
                    dataCommand.Parameters.Add("@ReverseOrder", SqlDbType.Bit).Direction = ParameterDirection.Output;

                    List<int> threadIDs = new List<int>();

                    dataConnection.Open();

                    using (SqlDataReader dr = dataCommand.ExecuteReader(CommandBehavior.CloseConnection))
                    {
                        while (dr.Read())
                        {
                            threadIDs.Add(Convert.ToInt32(dr["ThreadID"]));
                        }

                        dr.Close();
                    }

                    // Output parameters of a command run through a data reader are filled only
                    // once the reader is closed, which is why both outputs are read after the
                    // reader's using block.
                    int totalRecords = Convert.ToInt32(dataCommand.Parameters["@TotalRecords"].Value);
                    bool isReverse = Convert.ToBoolean(dataCommand.Parameters["@ReverseOrder"].Value);


                    dataConnection.Close();

                    // Reversal affects only the ID list; totalRecords keeps the value the
                    // procedure reported.
                    if (isReverse) threadIDs.Reverse();

                    // BlockPagingID carries this page's IDs together with the total count reported
                    // by the procedure.
                    BlockPagingID pagingID = new BlockPagingID(threadIDs, totalRecords);

                    return pagingID;
                }
            }
        }

        /// <summary>
        /// Lists thread IDs for a user's view chosen by scope, with an optional status filter and
        /// 1-based paging, and returns the total count. readFromWriteDB switches the read from the
        /// read-only connection to the writable one.
        /// </summary>
        public override BlockPagingID GetThreadIDs(int ownerUserID, MiniBlogScopes scopes,AuditingStatusesForDisplay? auditingStatusesForDisplay, bool readFromWriteDB, int maxRecords, int pageSize, int pageIndex)
        {
            using (SqlConnection dataConnection = readFromWriteDB ? GetWritableConnection() : GetReadOnlyConnection())
            {
                using (SqlCommand dataCommand = new SqlCommand(this.databaseOwner + ".pribenix_Common_GetPagingRecords", dataConnection))
                {
                    dataCommand.CommandType = CommandType.StoredProcedure;


                    StringBuilder fromClaue = new StringBuilder();
                    fromClaue.AppendFormat("{0}.pribenix_MiniBlogThreads T with (nolock)", this.databaseOwner);

                    StringBuilder whereClause = new StringBuilder();

                    // MyCreate filters by owner only when ownerUserID is positive, and otherwise
                    // lists every thread. Any scope without a case adds no scope condition at all.
                    switch (scopes)
                    {
                        case MiniBlogScopes.MyCreate:
                            if (ownerUserID > 0) whereClause.AppendFormat(" and T.OwnerUserID = {0} ", ownerUserID);
                            break;
                        case MiniBlogScopes.MyFriends:
                            // The inner join keeps only threads whose owner appears as
                            // FriendUserID in one of ownerUserID's friend rows.
                            fromClaue.AppendFormat(" inner join {0}.pribenix_Friends F with (nolock) on F.FriendUserID = T.OwnerUserID ", this.databaseOwner);
                            whereClause.AppendFormat(" and F.userID = {0} ", ownerUserID);
                            break;
                        case MiniBlogScopes.MyFollowed:
                            // The left join attaches ownerUserID's favorite row for each thread's
                            // owner, if any, and keeps every thread. The WHERE condition then
                            // keeps threads whose owner the user has marked, plus the user's own
                            // threads even without a favorite row.
                            fromClaue.AppendFormat(" left join {0}.pribenix_MiniblogsFavorites MF with (nolock) on T.OwnerUserID = MF.ItemID and MF.UserID = {1} ", this.databaseOwner, ownerUserID);
                            whereClause.AppendFormat(" and (MF.UserID = {0} or T.OwnerUserID = {0}) ", ownerUserID);
                            break;
                        case MiniBlogScopes.ReferMe:
                            // The inner join keeps threads that have a refer-user row for
                            // ownerUserID.
                            fromClaue.AppendFormat(" inner join {0}.pribenix_MiniblogThreadsReferUsers R with (nolock) on T.ThreadID = R.ThreadID ", this.databaseOwner);
                            whereClause.AppendFormat(" and R.UserID = {0} ", ownerUserID);
                            break;
                        default:
                            break;
                    }

                    // Same status mapping as the admin listing: an exact match for All, Default,
                    // WaitingRejected and Success, and greater-than for Rejected and Gone.
                    if (auditingStatusesForDisplay != null)
                    {
                        switch (auditingStatusesForDisplay)
                        {
                            case AuditingStatusesForDisplay.All:
                            case AuditingStatusesForDisplay.Default:
                            case AuditingStatusesForDisplay.WaitingRejected:
                            case AuditingStatusesForDisplay.Success:
                                whereClause.AppendFormat(" and T.AuditingStatus={0} ", (int)auditingStatusesForDisplay);
                                break;
                            case AuditingStatusesForDisplay.Rejected:
                            case AuditingStatusesForDisplay.Gone:
                                whereClause.AppendFormat(" and T.AuditingStatus > {0} ", (int)auditingStatusesForDisplay);
                                break;
                            default:
                                break;
                        }
                        
                    }

                    // Example: scope ReferMe for user 5 with no status gives the WHERE text
                    // "R.UserID = 5 " once the leading " and " is removed.
                    if (whereClause.Length > 0) whereClause.Remove(0, 5);

                    // The 1-based page number becomes 0-based here, so page 2 is sent as 1.
                    dataCommand.Parameters.Add("@PageIndex", SqlDbType.Int).Value = pageIndex - 1;
                    dataCommand.Parameters.Add("@PageSize", SqlDbType.Int).Value = pageSize;
                    dataCommand.Parameters.Add("@FromClause", SqlDbType.VarChar, 1024).Value = fromClaue.ToString();
                    dataCommand.Parameters.Add("@SelectFields", SqlDbType.VarChar, 512).Value = "T.ThreadID";
                    dataCommand.Parameters.Add("@WhereClause", SqlDbType.NVarChar, 4000).Value = whereClause.ToString();
                    dataCommand.Parameters.Add("@SortField", SqlDbType.VarChar, 256).Value = "T.ThreadID";
                    dataCommand.Parameters.Add("@SortFieldIsDesc", SqlDbType.Bit).Value = true;
                    dataCommand.Parameters.Add("@ReturnRecordCount", SqlDbType.Bit).Value = true;
                    dataCommand.Parameters.Add("@MaxRecords", SqlDbType.Int).Value = maxRecords;
                    dataCommand.Parameters.Add("@TotalRecords", SqlDbType.Int).Direction = ParameterDirection.Output;
                    dataCommand.Parameters.Add("@ReverseOrder", SqlDbType.Bit).Direction = ParameterDirection.Output;

                    List<int> threadIDs = new List<int>();

                    dataConnection.Open();

                    using (SqlDataReader dr = dataCommand.ExecuteReader(CommandBehavior.CloseConnection))
                    {
                        while (dr.Read())
                        {
                            threadIDs.Add(Convert.ToInt32(dr["ThreadID"]));
                        }

                        dr.Close();
                    }

                    // Read after the reader is closed, because the outputs are only filled then.
                    int totalRecords = Convert.ToInt32(dataCommand.Parameters["@TotalRecords"].Value);
                    bool isReverse = Convert.ToBoolean(dataCommand.Parameters["@ReverseOrder"].Value);
                    
                    dataConnection.Close();

                    if (isReverse) threadIDs.Reverse();

                    BlockPagingID pagingID = new BlockPagingID(threadIDs, totalRecords);

                    return pagingID;
                }
            }               
        }

        /// <summary>
        /// Returns one block of at most maxRecords thread IDs ranked by the chosen sort, optionally
        /// limited to recent days and to a status. No total count is returned.
        /// </summary>
        public override BlockPagingID GetThreadIDsSortBy(MiniblogThreadSortBy sortBy, int? dateScopes, AuditingStatusesForDisplay? auditingStatusForDisplay, int maxRecords)
        {
            using (SqlConnection dataConnection = GetReadOnlyConnection())
            {
                SqlCommand dataCommand = new SqlCommand(this.databaseOwner + ".pribenix_Common_GetPagingRecordsWithNotIn", dataConnection);
                dataCommand.CommandType = CommandType.StoredProcedure;

                StringBuilder fromClaue = new StringBuilder();
                StringBuilder whereClause = new StringBuilder();

                fromClaue.AppendFormat("{0}.pribenix_MiniblogThreads T with (nolock)", this.databaseOwner);

                // A dateScopes of null, zero or below adds no date filter. For a positive value
                // the window runs from midnight dateScopes days ago to midnight tomorrow, with
                // both ends included. For example, at any hour on day D with 7, it spans D-7 00:00
                // to D+1 00:00, so all of today is covered.
                if (dateScopes != null && dateScopes.Value > 0)
                {
                    // Both dates are written into quoted literals using the current culture's
                    // default DateTime text, rather than being passed as parameters.
                    whereClause.AppendFormat(" and (T.DateCreated >= '{0}' and T.DateCreated <= '{1}') ",
                    DateTime.Now.AddDays(-dateScopes.Value).Date, DateTime.Now.AddDays(1).Date);
                }
                

                if (auditingStatusForDisplay != null)
                {
                    switch (auditingStatusForDisplay)
                    {
                        case AuditingStatusesForDisplay.All:
                        case AuditingStatusesForDisplay.Default:
                        case AuditingStatusesForDisplay.WaitingRejected:
                        case AuditingStatusesForDisplay.Success:
                            // Uses .Value of the nullable, which gives the same integer as the
                            // direct casts in the other listings.
                            whereClause.AppendFormat(" and T.AuditingStatus={0} ", (int)auditingStatusForDisplay.Value);
                            break;
                        case AuditingStatusesForDisplay.Rejected:
                        case AuditingStatusesForDisplay.Gone:
                            whereClause.AppendFormat(" and T.AuditingStatus>{0} ", (int)auditingStatusForDisplay.Value);
                            break;
                        default:
                            break;
                    }
                }

                string orderByClause = " T.ThreadID desc ";
                // ReplayCount ranks by T.ReplyCount and ForwardedCount ranks by T.ForwardedCount.
                // Any other value ranks by thread ID; all three are descending.
                switch (sortBy)
                {
                    case MiniblogThreadSortBy.ReplayCount:
                        orderByClause = " T.ReplyCount desc ";
                        break;
                    case MiniblogThreadSortBy.ForwardedCount:
                        orderByClause = " T.ForwardedCount desc ";
                        break;
                    default:
                        orderByClause = " T.ThreadID desc ";
                        break;

                }

                // Example: with dateScopes 7 and status Success, the text starts " and
                // (T.DateCreated >= ..." and, after the strip, starts "(T.DateCreated >= ...".
                if (whereClause.Length > 0) whereClause.Remove(0, 5);

                // Page 0 with page size maxRecords returns a single block of at most maxRecords
                // IDs.
                dataCommand.Parameters.Add("@PageIndex", SqlDbType.Int).Value = 0;
                dataCommand.Parameters.Add("@PageSize", SqlDbType.Int).Value = maxRecords;
                dataCommand.Parameters.Add("@FromClause", SqlDbType.VarChar, 1024).Value = fromClaue.ToString(); 
                dataCommand.Parameters.Add("@SelectFields", SqlDbType.VarChar, 512).Value = "T.ThreadID";
                dataCommand.Parameters.Add("@WhereClause", SqlDbType.NVarChar, 4000).Value = whereClause.ToString();
                dataCommand.Parameters.Add("@OrderByClause", SqlDbType.VarChar, 256).Value = orderByClause;

                dataCommand.Parameters.Add("@UniqueField", SqlDbType.VarChar, 512).Value = "T.ThreadID";
                // No count is requested, so the BlockPagingID below holds only the IDs.
                dataCommand.Parameters.Add("@ReturnRecordCount", SqlDbType.Bit).Value = false;
                dataCommand.Parameters.Add("@MaxRecords", SqlDbType.Int).Value = maxRecords;
                dataCommand.Parameters.Add("@TotalRecords", SqlDbType.Int).Direction = ParameterDirection.Output;

                List<int> threadIDs = new List<int>();

                dataConnection.Open();

                using (SqlDataReader dr = dataCommand.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    while (dr.Read())
                    {
                        threadIDs.Add(Convert.ToInt32(dr["ThreadID"]));
                    }

                    dr.Close();
                }

                dataConnection.Close();

                BlockPagingID pagingID = new BlockPagingID(threadIDs);

                return pagingID;
            }
        }

        /// <summary>
        /// Stores a link between the given user and thread through its procedure; nothing is
        /// returned.
        /// </summary>
        public override void CreateThreadReferUser(int userID, int threaID)
        {
            using (SqlConnection dataConnection = GetWritableConnection())
            {
                SqlCommand dataCommand = new SqlCommand(this.databaseOwner + ".pribenix_MiniblogThreadReferUser_Create", dataConnection);
                dataCommand.CommandType = CommandType.StoredProcedure;

                dataCommand.Parameters.Add("@ThreadID", SqlDbType.Int).Value = threaID;
                dataCommand.Parameters.Add("@UserID", SqlDbType.Int).Value = userID;
                

                dataConnection.Open();
                dataCommand.ExecuteNonQuery();
                dataConnection.Close();
            }
            
        }
        #endregion

        #region MiniBlogComment

        /// <summary>
        /// Inserts the comment, then copies the new CommentID and a creation time taken from the
        /// local clock back into the object, as CreateThread does for threads.
        /// </summary>
        public override void CreateComment(MiniBlogComment comment)
        {
            using (SqlConnection dataConnection = GetWritableConnection())
            {
                SqlCommand dataCommand = new SqlCommand(this.databaseOwner + ".pribenix_MiniBlogComment_Create", dataConnection);
                dataCommand.CommandType = CommandType.StoredProcedure;

                dataCommand.Parameters.Add("@CommentID", SqlDbType.Int).Direction = ParameterDirection.Output;

                dataCommand.Parameters.Add("@ThreadID", SqlDbType.Int).Value = comment.ThreadID;
                dataCommand.Parameters.Add("@OwnerUserID", SqlDbType.Int).Value = comment.OwnerUserID;
                dataCommand.Parameters.Add("@UserID", SqlDbType.Int).Value = comment.UserID;
                dataCommand.Parameters.Add("@Author", SqlDbType.NVarChar, 64).Value = comment.Author;
                // The comment body is declared with 1024 characters, compared with 4000 for thread
                // bodies.
                dataCommand.Parameters.Add("@Body", SqlDbType.NVarChar, 1024).Value = comment.Body;
                dataCommand.Parameters.Add("@AuditingStatus", SqlDbType.Int).Value = (int)comment.AuditingStatus;
                dataCommand.Parameters.Add("@PostMode", SqlDbType.Int).Value = (int)comment.PostMode;
                dataCommand.Parameters.Add("@PostSource", SqlDbType.NVarChar, 64).Value = comment.PostSource;

                dataConnection.Open();
                dataCommand.ExecuteNonQuery();
                dataCommand.Dispose();
                dataConnection.Close();

                // A non-int output, such as DBNull, makes the cast throw. The empty catch leaves
                // CommentID and DateCreated unchanged, while the inserted row stays in the
                // database.
                try
                {
                    comment.CommentID = (int)dataCommand.Parameters["@CommentID"].Value;
                    comment.DateCreated = DateTime.Now;
                }
                catch { }
            }
        }
        
        /// <summary>
        /// Runs the delete procedure for one comment ID and reads no result.
        /// </summary>
        public override void DeleteComment(int commentID)
        {
            using (SqlConnection dataConnection = GetWritableConnection())
            {
                SqlCommand dataCommand = new SqlCommand(this.databaseOwner + ".pribenix_MiniBlogComment_Delete", dataConnection);
                dataCommand.CommandType = CommandType.StoredProcedure;

                dataCommand.Parameters.Add("@CommentID", SqlDbType.Int).Value = commentID;

                dataConnection.Open();
                dataCommand.ExecuteNonQuery();
                dataCommand.Dispose();
                dataConnection.Close();
            }
        }

        /// <summary>
        /// Same one-call-per-ID loop as UpdateThreadAuditingStatuses, with no enclosing
        /// transaction. An empty list makes no calls, and an exception partway leaves the earlier
        /// comments updated.
        /// </summary>
        public override void UpdateCommentAuditingStatuses(List<int> commentIDs, AuditingStatuses auditingStatus)
        {
            using (SqlConnection dataConnection = GetWritableConnection())
            {
                SqlCommand dataCommand = new SqlCommand(this.databaseOwner + ".pribenix_MiniBlogComment_UpdateAuditingStatus", dataConnection);
                dataCommand.CommandType = CommandType.StoredProcedure;

                dataCommand.Parameters.Add("@CommentID", SqlDbType.Int);
                dataCommand.Parameters.Add("@AuditingStatus", SqlDbType.Int).Value = (int)auditingStatus;

                dataConnection.Open();
                foreach (int commentID in commentIDs)
                {
                    dataCommand.Parameters["@CommentID"].Value = commentID;
                    dataCommand.ExecuteNonQuery();
                }
                dataConnection.Close();
            }
        }
        /// <summary>
        /// Returns the comment mapped from the first row, or null when no row comes back.
        /// </summary>
        public override MiniBlogComment GetComment(int commentID)
        {
            using (SqlConnection dataConnection = GetReadOnlyConnection())
            {
                SqlCommand dataCommand = new SqlCommand(this.databaseOwner + ".pribenix_MiniBlogComment_Get", dataConnection);
                dataCommand.CommandType = CommandType.StoredProcedure;

                dataCommand.Parameters.Add("@CommentID", SqlDbType.Int).Value = commentID;


                MiniBlogComment comment = null;

                dataConnection.Open();
                using (SqlDataReader dr = dataCommand.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    if (dr.Read())
                    {
                        comment = PopulateMiniBlogCommentFromIDataReader(dr);
                    }

                    dr.Close();
                }

                dataCommand.Dispose();
                dataConnection.Close();
                return comment;
            }
        }

        /// <summary>
        /// Returns at most maxRecords comment IDs of one thread, highest ID first, plus the total
        /// count. pageIndex and pageSize are accepted but not sent.
        /// </summary>
        public override BlockPagingID GetCommentIDsOfThread(int threadID, AuditingStatusesForDisplay? auditingStatusForDisplay, int maxRecords, int pageIndex, int pageSize)
        {
            using (SqlConnection dataConnection = GetReadOnlyConnection())
            {
                using (SqlCommand dataCommand = new SqlCommand(this.databaseOwner + ".pribenix_Common_GetPagingRecords", dataConnection))
                {
                    dataCommand.CommandType = CommandType.StoredProcedure;

                    StringBuilder fromClaue = new StringBuilder();
                    fromClaue.AppendFormat("{0}.pribenix_MiniBlogComments C with (nolock)", this.databaseOwner);

                    StringBuilder whereClause = new StringBuilder();

                    // The thread condition is always present, so the five-character strip always
                    // runs and the WHERE text always starts with C.ThreadID.
                    whereClause.AppendFormat(" and C.ThreadID = {0} ", threadID);


                    if (auditingStatusForDisplay != null)
                    {
                        // AuditingStatus is unqualified, but only the comments table is in FROM,
                        // so it refers to C.AuditingStatus.
                        switch (auditingStatusForDisplay)
                        {
                            case AuditingStatusesForDisplay.All:
                            case AuditingStatusesForDisplay.Default:
                            case AuditingStatusesForDisplay.WaitingRejected:
                            case AuditingStatusesForDisplay.Success:
                                whereClause.AppendFormat(" and AuditingStatus={0} ", (int)auditingStatusForDisplay.Value);
                                break;
                            case AuditingStatusesForDisplay.Rejected:
                            case AuditingStatusesForDisplay.Gone:
                                whereClause.AppendFormat(" and AuditingStatus > {0} ", (int)auditingStatusForDisplay);
                                break;
                            default:
                                break;
                        }
                    }

                    // Example: thread 12 with no status gives " and C.ThreadID = 12 ", which
                    // becomes "C.ThreadID = 12 ".
                    if (whereClause.Length > 0) whereClause.Remove(0, 5);

                    dataCommand.Parameters.Add("@PageIndex", SqlDbType.Int).Value = 0;
                    dataCommand.Parameters.Add("@PageSize", SqlDbType.Int).Value = maxRecords; //直接取评论的最大纪录数
                    dataCommand.Parameters.Add("@FromClause", SqlDbType.VarChar, 1024).Value = fromClaue.ToString();
                    dataCommand.Parameters.Add("@SelectFields", SqlDbType.VarChar, 512).Value = "C.CommentID";
                    dataCommand.Parameters.Add("@WhereClause", SqlDbType.NVarChar, 4000).Value = whereClause.ToString();
                    dataCommand.Parameters.Add("@SortField", SqlDbType.VarChar, 256).Value = "C.CommentID";
                    dataCommand.Parameters.Add("@SortFieldIsDesc", SqlDbType.Bit).Value = true;
                    dataCommand.Parameters.Add("@ReturnRecordCount", SqlDbType.Bit).Value = true;
                    dataCommand.Parameters.Add("@MaxRecords", SqlDbType.Int).Value = maxRecords;
                    dataCommand.Parameters.Add("@TotalRecords", SqlDbType.Int).Direction = ParameterDirection.Output;
                    dataCommand.Parameters.Add("@ReverseOrder", SqlDbType.Bit).Direction = ParameterDirection.Output;

                    List<int> commentIDs = new List<int>();

                    dataConnection.Open();

                    using (SqlDataReader dr = dataCommand.ExecuteReader(CommandBehavior.CloseConnection))
                    {
                        while (dr.Read())
                        {
                            commentIDs.Add(Convert.ToInt32(dr["CommentID"]));
                        }

                        dr.Close();
                    }

                    // Read after the reader is closed, because the outputs are only filled then.
                    // The reversal below restores the requested order.
                    int totalRecords = Convert.ToInt32(dataCommand.Parameters["@TotalRecords"].Value);
                    bool isReverse = Convert.ToBoolean(dataCommand.Parameters["@ReverseOrder"].Value);

                    dataConnection.Close();

                    if (isReverse) commentIDs.Reverse();

                    BlockPagingID pagingID = new BlockPagingID(commentIDs, totalRecords);

                    return pagingID;
                }
            }
        }

        /// <summary>
        /// Admin listing of comment IDs with optional user, status and keyword filters. It uses
        /// 1-based paging, returns a total count, and reads through the writable connection.
        /// </summary>
        public override BlockPagingID GetCommentIDsForAdmin(int userID, AuditingStatusesForDisplay? auditingStatusForDisplay, string bodyKeywords, int maxRecords, int pageSize, int pageIndex)
        {
            using (SqlConnection dataConnection = GetWritableConnection())
            {
                using (SqlCommand dataCommand = new SqlCommand(this.databaseOwner + ".pribenix_Common_GetPagingRecords", dataConnection))
                {
                    dataCommand.CommandType = CommandType.StoredProcedure;

                    StringBuilder fromClaue = new StringBuilder();
                    fromClaue.AppendFormat("{0}.pribenix_MiniBlogComments C with (nolock)", this.databaseOwner);

                    StringBuilder whereClause = new StringBuilder();

                    // Filters on the C.UserID column when userID is positive; C.OwnerUserID is not
                    // used in this listing.
                    if (userID > 0) whereClause.AppendFormat(" and C.UserID = {0} ", userID);


                    if (auditingStatusForDisplay != null)
                    {
                        switch (auditingStatusForDisplay)
                        {
                            case AuditingStatusesForDisplay.All:
                            case AuditingStatusesForDisplay.Default:
                            case AuditingStatusesForDisplay.WaitingRejected:
                            case AuditingStatusesForDisplay.Success:
                                whereClause.AppendFormat(" and AuditingStatus={0} ", (int)auditingStatusForDisplay.Value);
                                break;
                            case AuditingStatusesForDisplay.Rejected:
                            case AuditingStatusesForDisplay.Gone:
                                whereClause.AppendFormat(" and AuditingStatus > {0} ", (int)auditingStatusForDisplay);
                                break;
                            default:
                                break;
                        }
                    }

                    // Escaped keyword wrapped as '%text%' so it matches anywhere in the comment
                    // body; null or empty keywords add nothing.
                    if (!String.IsNullOrEmpty(bodyKeywords)) whereClause.AppendFormat(" and C.Body like '%{0}%' ", EscapeLikeLiteral(bodyKeywords));


                    if (whereClause.Length > 0) whereClause.Remove(0, 5);

                    // The 1-based page number becomes 0-based, so page 1 is sent as 0.
                    dataCommand.Parameters.Add("@PageIndex", SqlDbType.Int).Value = pageIndex - 1;
                    dataCommand.Parameters.Add("@PageSize", SqlDbType.Int).Value = pageSize;
                    dataCommand.Parameters.Add("@FromClause", SqlDbType.VarChar, 1024).Value = fromClaue.ToString();
                    dataCommand.Parameters.Add("@SelectFields", SqlDbType.VarChar, 512).Value = "C.CommentID";
                    dataCommand.Parameters.Add("@WhereClause", SqlDbType.NVarChar, 4000).Value = whereClause.ToString();
                    dataCommand.Parameters.Add("@SortField", SqlDbType.VarChar, 256).Value = "C.CommentID";
                    dataCommand.Parameters.Add("@SortFieldIsDesc", SqlDbType.Bit).Value = true;
                    dataCommand.Parameters.Add("@ReturnRecordCount", SqlDbType.Bit).Value = true;
                    dataCommand.Parameters.Add("@MaxRecords", SqlDbType.Int).Value = maxRecords;
                    dataCommand.Parameters.Add("@TotalRecords", SqlDbType.Int).Direction = ParameterDirection.Output;
                    dataCommand.Parameters.Add("@ReverseOrder", SqlDbType.Bit).Direction = ParameterDirection.Output;

                    List<int> commentIDs = new List<int>();

                    dataConnection.Open();

                    using (SqlDataReader dr = dataCommand.ExecuteReader(CommandBehavior.CloseConnection))
                    {
                        while (dr.Read())
                        {
                            commentIDs.Add(Convert.ToInt32(dr["CommentID"]));
                        }

                        dr.Close();
                    }

                    int totalRecords = Convert.ToInt32(dataCommand.Parameters["@TotalRecords"].Value);
                    bool isReverse = Convert.ToBoolean(dataCommand.Parameters["@ReverseOrder"].Value);


                    dataConnection.Close();

                    // Reversal restores the order the procedure reported flipping; totalRecords is
                    // unaffected.
                    if (isReverse) commentIDs.Reverse();

                    BlockPagingID pagingID = new BlockPagingID(commentIDs, totalRecords);

                    return pagingID;
                }
            }
        }

        #endregion

        #region Topics

        public override void CreatTopic(MiniBlogTopic topic)
        {
            using (SqlConnection dataConnection = GetWritableConnection())
            {
                SqlCommand dataCommand = new SqlCommand(this.databaseOwner + ".pribenix_MiniblogTopic_CreateDelete", dataConnection);
                dataCommand.CommandType = CommandType.StoredProcedure;

                // DeleteTopic calls the same procedure; @Action selects the branch, and @TopicID
                // is an output here but an input there.
                dataCommand.Parameters.Add("@Action", SqlDbType.Int).Value = DataProviderAction.Create;
                dataCommand.Parameters.Add("@TopicID", SqlDbType.Int).Direction = ParameterDirection.Output;

                dataCommand.Parameters.Add("@Body", SqlDbType.NVarChar, 512).Value = topic.Body;
                dataCommand.Parameters.Add("@UserID", SqlDbType.Int).Value = topic.UserID;

                dataConnection.Open();
                dataCommand.ExecuteNonQuery();
                dataConnection.Close();

                // A non-int output, such as DBNull, makes the cast throw. The empty catch leaves
                // TopicID and DateCreated unchanged.
                try
                {
                    topic.TopicID = (int)dataCommand.Parameters["@TopicID"].Value;
                    topic.DateCreated = DateTime.Now;
                }
                catch { }
            }
        }
        public override void DeleteTopic(int topicID)
        {
            using (SqlConnection dataConnection = GetWritableConnection())
            {
                SqlCommand dataCommand = new SqlCommand(this.databaseOwner + ".pribenix_MiniblogTopic_CreateDelete", dataConnection);
                dataCommand.CommandType = CommandType.StoredProcedure;

                dataCommand.Parameters.Add("@Action", SqlDbType.Int).Value = DataProviderAction.Delete;
                dataCommand.Parameters.Add("@TopicID", SqlDbType.Int).Value = topicID;

                dataConnection.Open();
                dataCommand.ExecuteNonQuery();
                dataConnection.Close();
            }
        }

        /// <summary>
        /// Returns the topic mapped from the first row, or null when the procedure returns no row.
        /// </summary>
        public override MiniBlogTopic GetMiniblogTopic(int topicID)
        {
            using (SqlConnection dataConnection = GetReadOnlyConnection())
            {
                SqlCommand dataCommand = new SqlCommand(this.databaseOwner + ".pribenix_MiniBlogTopic_Get", dataConnection);
                dataCommand.CommandType = CommandType.StoredProcedure;

                dataCommand.Parameters.Add("@TopicID", SqlDbType.Int).Value = topicID;


                MiniBlogTopic topic = null;

                dataConnection.Open();
                using (SqlDataReader dr = dataCommand.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    if (dr.Read())
                    {
                        topic = PopulateMiniBlogTopicFromIDataReader(dr);
                    }

                    dr.Close();
                }

                dataCommand.Dispose();
                dataConnection.Close();
                return topic;
            }
        }

        /// <summary>
        /// Admin topic listing filtered only by body keyword. It uses 1-based paging, returns a
        /// total count, and reads through the writable connection. The list built below collects
        /// TopicID values.
        /// </summary>
        public override BlockPagingID GetTopiceIDsForAdmin(string bodyKeyword, int maxRecords, int pageSize, int pageIndex)
        {
            using (SqlConnection dataConnection = GetWritableConnection())
            {
                using (SqlCommand dataCommand = new SqlCommand(this.databaseOwner + ".pribenix_Common_GetPagingRecords", dataConnection))
                {
                    dataCommand.CommandType = CommandType.StoredProcedure;

                    string fromClaue = String.Format("{0}.pribenix_MiniBlogTopics T with (nolock)", this.databaseOwner);
                    StringBuilder whereClause = new StringBuilder();

                    if (!String.IsNullOrEmpty(bodyKeyword))
                    {
                        whereClause.AppendFormat(" and T.Body like '%{0}%' ", EscapeLikeLiteral(bodyKeyword));
                    }

                    // With no keyword the WHERE text stays empty, and an empty string is sent.
                    if (whereClause.Length > 0) whereClause.Remove(0, 5);

                    // Page 1 is sent as 0, page 2 as 1.
                    dataCommand.Parameters.Add("@PageIndex", SqlDbType.Int).Value = pageIndex - 1;
                    dataCommand.Parameters.Add("@PageSize", SqlDbType.Int).Value = pageSize;
                    dataCommand.Parameters.Add("@FromClause", SqlDbType.VarChar, 1024).Value = fromClaue;
                    dataCommand.Parameters.Add("@SelectFields", SqlDbType.VarChar, 512).Value = "T.TopicID";
                    dataCommand.Parameters.Add("@WhereClause", SqlDbType.NVarChar, 4000).Value = whereClause.ToString();
                    dataCommand.Parameters.Add("@SortField", SqlDbType.VarChar, 256).Value = "T.TopicID";
                    dataCommand.Parameters.Add("@SortFieldIsDesc", SqlDbType.Bit).Value = true;
                    dataCommand.Parameters.Add("@ReturnRecordCount", SqlDbType.Bit).Value = true;
                    dataCommand.Parameters.Add("@MaxRecords", SqlDbType.Int).Value = maxRecords;
                    dataCommand.Parameters.Add("@TotalRecords", SqlDbType.Int).Direction = ParameterDirection.Output;
                    dataCommand.Parameters.Add("@ReverseOrder", SqlDbType.Bit).Direction = ParameterDirection.Output;


                    List<int> timelineIDs = new List<int>();


                    dataConnection.Open();

                    using (SqlDataReader dr = dataCommand.ExecuteReader(CommandBehavior.CloseConnection))
                    {
                        while (dr.Read())
                        {
                            timelineIDs.Add(Convert.ToInt32(dr["TopicID"]));
                        }

                        dr.Close();
                    }

                    int totalRecords = Convert.ToInt32(dataCommand.Parameters["@TotalRecords"].Value);
                    bool isReverse = Convert.ToBoolean(dataCommand.Parameters["@ReverseOrder"].Value);

                    dataConnection.Close();

                    // The procedure may return the page flipped; reversing here restores highest
                    // TopicID first.
                    if (isReverse) timelineIDs.Reverse();

                    BlockPagingID pagingID = new BlockPagingID(timelineIDs, totalRecords);

                    return pagingID;
                }
            }
        }

        /// <summary>
        /// Returns one block of at most maxRecords topic IDs in the chosen order, with no filter
        /// and no total count. pageIndex and pageSize are accepted but not sent.
        /// </summary>
        public override BlockPagingID GetTopicIDsSortBy(TopicSortBy sortBy, int maxRecords, int pageIndex, int pageSize)
        {
            using (SqlConnection dataConnection = GetReadOnlyConnection())
            {
                SqlCommand dataCommand = new SqlCommand(this.databaseOwner + ".pribenix_Common_GetPagingRecordsWithNotIn", dataConnection);
                dataCommand.CommandType = CommandType.StoredProcedure;

                StringBuilder fromClaue = new StringBuilder();
                StringBuilder whereClause = new StringBuilder();

                fromClaue.AppendFormat("{0}.pribenix_MiniBlogTopics T with (nolock)", this.databaseOwner);

                string orderByClause = " T.TopicID desc ";
                // DateCreated and any unknown value order by TopicID descending. ItemCount and
                // StageItemCount order by those columns descending.
                switch (sortBy)
                {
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

                dataCommand.Parameters.Add("@PageIndex", SqlDbType.Int).Value = 0;
                dataCommand.Parameters.Add("@PageSize", SqlDbType.Int).Value = maxRecords;
                dataCommand.Parameters.Add("@FromClause", SqlDbType.VarChar, 1024).Value = fromClaue.ToString();
                dataCommand.Parameters.Add("@SelectFields", SqlDbType.VarChar, 512).Value = "T.TopicID";
                // No condition is ever added here, so an empty WHERE text is sent and no strip
                // step is needed.
                dataCommand.Parameters.Add("@WhereClause", SqlDbType.NVarChar, 4000).Value = whereClause.ToString();
                dataCommand.Parameters.Add("@OrderByClause", SqlDbType.VarChar, 256).Value = orderByClause;

                dataCommand.Parameters.Add("@UniqueField", SqlDbType.VarChar, 512).Value = "T.TopicID";
                dataCommand.Parameters.Add("@ReturnRecordCount", SqlDbType.Bit).Value = false;
                dataCommand.Parameters.Add("@MaxRecords", SqlDbType.Int).Value = maxRecords;
                dataCommand.Parameters.Add("@TotalRecords", SqlDbType.Int).Direction = ParameterDirection.Output;

                List<int> topicIDs = new List<int>();

                dataConnection.Open();

                using (SqlDataReader dr = dataCommand.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    while (dr.Read())
                    {
                        topicIDs.Add(Convert.ToInt32(dr["TopicID"]));
                    }

                    dr.Close();
                }

                dataConnection.Close();

                BlockPagingID pagingID = new BlockPagingID(topicIDs);

                return pagingID;
            }               
        }
        #endregion

        #region Forwarded threads

        /// <summary>
        /// Returns every ForwardedThreadID the procedure lists for the user, without paging, in the
        /// procedure's row order. The list is empty when there are none.
        /// </summary>
        public override List<int>  GetAllForWardThreadIDs(int userID)
        {
            using (SqlConnection dataConnection = GetReadOnlyConnection())
            {
                using (SqlCommand dataCommand = new SqlCommand(this.databaseOwner + ".pribenix_MiniblogForwardedThreadIDs_Get", dataConnection))
                {
                    dataCommand.CommandType = CommandType.StoredProcedure;

                    dataCommand.Parameters.Add("@UserID", SqlDbType.Int).Value = userID;

                    List<int> threadIDs = new List<int>();

                    dataConnection.Open();

                    using (SqlDataReader dr = dataCommand.ExecuteReader(CommandBehavior.CloseConnection))
                    {
                        while (dr.Read())
                        {
                            // Reads the ForwardedThreadID column of each row, not ThreadID.
                            threadIDs.Add(Convert.ToInt32(dr["ForwardedThreadID"]));
                        }

                        dr.Close();
                    }

                    dataConnection.Close();

                    return threadIDs;
                }
            }
        }

        #endregion

        #region Users

        /// <summary>
        /// Removes the user's MiniBlog data with a single procedure call; which rows go is decided
        /// by the procedure, and no result is read.
        /// </summary>
        public override void DeleteUser(int userID)
        {
            using (SqlConnection dataConnection = GetWritableConnection())
            {
                SqlCommand dataCommand = new SqlCommand(this.databaseOwner + ".pribenix_MiniBlog_DeleteUser", dataConnection);
                dataCommand.CommandType = CommandType.StoredProcedure;

                dataCommand.Parameters.Add("@UserID", SqlDbType.Int).Value = userID;

                dataConnection.Open();
                dataCommand.ExecuteNonQuery();
                dataConnection.Close();
            }
        }
        #endregion
    }
}

/*
 * Maps blog operations onto SQL Server: threads, comments, footprints, thread types, personal blog
 * sections, ratings, view counters and maintenance tasks, most of them through stored procedures
 * whose names get the configured database owner as a prefix. Each method builds its own connection
 * from one of the two connection strings held by the instance, opens it only around execution, and
 * lets a using block dispose it. Writes use the writable string and reads usually use the
 * read-only one. List queries build FROM and WHERE text for a shared paging procedure and wrap the
 * returned identifiers in a BlockPagingID. Single-record reads hand the current row to static
 * populate helpers on BlogDataProvider.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Utils = DalroNia.Utils;
using DalroNia.Common;
using DalroNia.Application;
using DalroNia.Configuration;

namespace DalroNia.Blog
{
    /// <summary>
    /// Implements the Sql Server abstract DataProvider class
    /// </summary>
    public class SqlBlogDataProvider : BlogDataProvider
    {
        #region private members
        /// <summary>
        /// Schema prefix joined with a dot to every procedure and table name this class sends. With
        /// "dbo" the thread lookup becomes "dbo.pribenix_BlogThread_Get". The initializer only
        /// matters until the constructor runs, because the constructor always overwrites it, even
        /// with null.
        /// </summary>
        private string databaseOwner = "dbo";
        /// <summary>
        /// Used for every create, update, delete and counter write, and also for the admin
        /// listings, the footprint existence check and any read whose readFromWriteDB flag is true.
        /// </summary>
        private string writableConnectionString = null;
        /// <summary>
        /// Used by the remaining reads. Keeping it separate lets reads go to a different server or
        /// login than writes.
        /// </summary>
        private string readOnlyConnectionString = null;
        #endregion

        #region constructor
        /// <summary>
        /// Stores the three values exactly as given, without checks. A bad connection string is
        /// only detected later, when a method asks GetWritableConnection or GetReadOnlyConnection
        /// for a connection.
        /// </summary>
        public SqlBlogDataProvider(string databaseOwner, string writableConnectionString, string readOnlyConnectionString)
        {
            this.databaseOwner = databaseOwner;
            this.writableConnectionString = writableConnectionString;
            this.readOnlyConnectionString = readOnlyConnectionString;
        }
        #endregion

        #region private methods
        /// <summary>
        /// Each call returns a new, unopened SqlConnection. Callers open it, run their command and
        /// dispose it through their own using block, so no connection is shared between calls or
        /// threads.
        /// </summary>
        private SqlConnection GetWritableConnection()
        {
            try
            {
                // Constructing the connection parses the connection string, so a malformed string
                // fails here rather than at Open. Server or login problems show up only later,
                // when the caller opens the connection.
                return new SqlConnection(writableConnectionString);
            }
            catch
            {
                // Every construction failure is caught and rethrown as a PRIBENIXException of the
                // data-provider type, so callers catch one exception type. The message contains
                // the full connection string text. The original exception is not attached as an
                // inner exception.
                throw new PRIBENIXException(ExceptionTypes.Instance().DataProvider(), String.Format("SQL Connection String {0} is invalid.", writableConnectionString));
            }
        }
        /// <summary>
        /// Same pattern as GetWritableConnection, but built from the read-only connection string.
        /// The caller owns the connection and must open and dispose it.
        /// </summary>
        private SqlConnection GetReadOnlyConnection()
        {
            try
            {
                return new SqlConnection(readOnlyConnectionString);
            }
            catch
            {
                throw new PRIBENIXException(ExceptionTypes.Instance().DataProvider(), String.Format("SQL Connection String {0} is invalid.", readOnlyConnectionString));
            }
        }

        /// <summary>
        /// Escapes single quotes of a value that is embedded in a SQL string literal.
        /// </summary>
        private static string EscapeSqlString(string value)
        {
            // Doubles every single quote so the value stays inside one quoted literal once it is
            // placed between quotes. For example O'Brien becomes O''Brien, which SQL Server reads
            // back as O'Brien. Null stays null, and an empty string stays empty.
            return value == null ? null : value.Replace("'", "''");
        }
        #endregion

        #region BlogThread members

        /// <summary>
        ///  Creates a new BlogThread or updates an existing BlogThread.
        /// </summary>
        public override BlogThread CreateUpdateThread(BlogThread thread, DataProviderAction action)
        {
            // One procedure handles both create and update. The action is sent as an integer, and
            // the thread's fields become typed parameters. On create, the new ID comes back
            // through an output parameter and is written onto the same thread object, which is
            // then returned.
            using (SqlConnection connection = GetWritableConnection())
            {
                // The stored procedure name is built at run time from the owner prefix, so a
                // change to the owner changes every procedure this class calls.
                SqlCommand cmd = new SqlCommand(databaseOwner + ".pribenix_BlogThread_CreateUpdate", connection);
                cmd.CommandType = CommandType.StoredProcedure;
                // The procedure branches on this integer, so the DataProviderAction numbering must
                // stay in step with what the procedure expects.
                cmd.Parameters.Add("@Action", SqlDbType.Int).Value = (int)action;
                // On create, @ThreadID is output-only and the thread's current ThreadID is
                // ignored. On update, it is an input that identifies the row to change.
                if (action == DataProviderAction.Create)
                    cmd.Parameters.Add("@ThreadID", SqlDbType.Int).Direction = ParameterDirection.Output;
                else
                    cmd.Parameters.Add("@ThreadID", SqlDbType.Int).Value = thread.ThreadID;

                cmd.Parameters.Add("@OwnerUserID", SqlDbType.Int).Value = thread.OwnerUserID;
                cmd.Parameters.Add("@Author", SqlDbType.NVarChar, 256).Value = thread.Author;
                cmd.Parameters.Add("@Subject", SqlDbType.NVarChar, 512).Value = thread.Subject;
                // On update, a null or empty BodyForDataTransmission is sent as DBNull instead of
                // an empty string. On create, the value is sent unchanged, whatever it is.
                if (action == DataProviderAction.Update)
                {
                    if (string.IsNullOrEmpty(thread.BodyForDataTransmission))
                        cmd.Parameters.Add("@Body", SqlDbType.NText).Value = DBNull.Value;
                    else
                        cmd.Parameters.Add("@Body", SqlDbType.NText).Value = thread.BodyForDataTransmission;
                }
                else
                    cmd.Parameters.Add("@Body", SqlDbType.NText).Value = thread.BodyForDataTransmission;
                // Extra properties are serialized into two parallel texts, names and values, and
                // stored in two NText columns. GetSerializerData must produce Keys and Values
                // whose entries line up.
                SerializerData serializerData = thread.GetSerializerData();
                cmd.Parameters.Add("@PropertyNames", SqlDbType.NText).Value = serializerData.Keys;
                cmd.Parameters.Add("@PropertyValues", SqlDbType.NText).Value = serializerData.Values;
                cmd.Parameters.Add("@Excerpt", SqlDbType.NVarChar, 500).Value = thread.Excerpt;
                cmd.Parameters.Add("@BlogThreadTypeID", SqlDbType.Int).Value = thread.BlogThreadTypeID;
                cmd.Parameters.Add("@PrivacyStatus", SqlDbType.Int).Value = (int)thread.PrivacyStatus;
                cmd.Parameters.Add("@SiteCategoryID", SqlDbType.Int).Value = thread.SiteCategoryID;
                cmd.Parameters.Add("@UserCategoryID", SqlDbType.Int).Value = thread.UserCategoryID;
                cmd.Parameters.Add("@IsEssential", SqlDbType.Bit).Value = thread.IsEssential;
                cmd.Parameters.Add("@SpecialOrder", SqlDbType.Int).Value = thread.SpecialOrder;
                // StickyDate passes through Utils.ValueHelper.GetSafeSqlDateTime before it is
                // bound to the DateTime parameter, rather than being sent as is.
                cmd.Parameters.Add("@StickyDate", SqlDbType.DateTime).Value = Utils.ValueHelper.GetSafeSqlDateTime(thread.StickyDate);
                cmd.Parameters.Add("@AuditingStatus", SqlDbType.Int).Value = (int)thread.AuditingStatus;
                // No size is given for this NVarChar parameter, so SqlClient infers it from the
                // assigned string's length.
                cmd.Parameters.Add("@UserHostAddress", SqlDbType.NVarChar).Value = thread.UserHostAddress;
                 
                // The connection is opened only after every parameter is bound, and it is closed
                // right after the single non-query. Output parameter values stay readable on the
                // command after the close.
                connection.Open();
                cmd.ExecuteNonQuery();
                connection.Close();

                // The post-save fix-up applies only to creates. Updates return the object exactly
                // as passed in.
                if (action == DataProviderAction.Create)
                {
                    try
                    {
                        // PostDate is set from the local clock, not read from the database, so it
                        // can differ slightly from the stored value. It is assigned before the ID
                        // is converted, so it is set even if the conversion below throws.
                        thread.PostDate = DateTime.Now;
                        // Any exception from converting the output value is swallowed. In that
                        // case ThreadID keeps whatever the caller had set, and the method still
                        // returns normally.
                        thread.ThreadID = Convert.ToInt32(cmd.Parameters["@ThreadID"].Value);
                    }
                    catch
                    {
                    }
                }

                return thread;
            }
        }

        /// <summary>
        /// Deletes an existing BlogThread
        /// </summary>
        public override void DeleteThread(int threadID)
        {
            // Deletion is left entirely to the named procedure. Only the ID is sent, and nothing
            // is returned or checked.
            using (SqlConnection connection = GetWritableConnection())
            {
                SqlCommand cmd = new SqlCommand(databaseOwner + ".pribenix_BlogThread_Delete", connection);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("@ThreadID", SqlDbType.Int).Value = threadID;
                connection.Open();
                cmd.ExecuteNonQuery();
                connection.Close();
            }
        }

        /// <summary>
        /// Retrieves an existing BlogThread
        /// </summary>
        public override BlogThread GetBlogThread(int threadID)
        {
            // Reads through the read-only connection, so a row written moments earlier through the
            // writable connection may not be visible yet if the two strings point to different
            // servers.
            using (SqlConnection connection = GetReadOnlyConnection())
            {
                SqlCommand cmd = new SqlCommand(databaseOwner + ".pribenix_BlogThread_Get", connection);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("@threadID", SqlDbType.Int).Value = threadID;
                BlogThread thread = null;

                connection.Open();
                // CloseConnection makes disposing the reader close the connection as well. The
                // explicit Close calls afterwards are harmless repeats on a closed connection.
                using (SqlDataReader reader = cmd.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    // Only the first row is used. With no row, the method returns null instead of
                    // throwing.
                    if (reader.Read())
                    {
                        thread = BlogDataProvider.PopulateBlogThreadFromIDataReader(reader);
                    }
                    reader.Close();
                }
                connection.Close();

                return thread;
            }
        }

        /// <summary>
        /// Retrieves an existing BlogThread's body
        /// </summary>
        public override string GetBlogThreadBody(int threadID, bool readFromWriteDB)
        {
            // The caller picks the source. Passing true reads from the writable side, which suits
            // a read that must see a change the caller has just saved.
            using (SqlConnection connection = readFromWriteDB ? GetWritableConnection() : GetReadOnlyConnection())
            {
                SqlCommand cmd = new SqlCommand(databaseOwner + ".pribenix_BlogThread_Get", connection);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("@threadID", SqlDbType.Int).Value = threadID;
                string body = null;

                connection.Open();
                using (SqlDataReader reader = cmd.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    if (reader.Read())
                    {
                        // Reuses the full-thread procedure but takes only the Body column.
                        // Convert.ToString turns a database NULL into an empty string, so null
                        // comes back only when no row matched.
                        body = Convert.ToString(reader["Body"]);
                    }
                    reader.Close();
                }
                connection.Close();
                return body;
            }
        }

        /// <summary>
        /// Get threadIDs of new BlogThreads
        /// </summary>
        public override BlockPagingID GetBlogThreadIDsSortBy(int? categoryID, string tagName, BlogThreadSortBy sortBy, int maxRecords, PrivacyStatusesForDisplay? privacyStatusForDisplay, AuditingStatusesForDisplay? auditingStatusForDisplay)
        {
            // Returns up to maxRecords thread IDs, in the order set by sortBy, optionally narrowed
            // by site category including all descendant categories, tag, privacy and auditing
            // status. It uses the NotIn paging procedure, always asks for page 0, and requests no
            // total count, so the result holds IDs only.
            using (SqlConnection connection = GetReadOnlyConnection())
            {
                using (SqlCommand cmd = new SqlCommand(databaseOwner + ".pribenix_common_GetPagingRecordsWithNotIn", connection))
                {
                    cmd.CommandType = System.Data.CommandType.StoredProcedure;

                    // The FROM text starts with the thread table under alias T. Later filters rely
                    // on that alias, and the tag filter joins onto it.
                    System.Text.StringBuilder fromClause = new System.Text.StringBuilder(string.Format(@"{0}.pribenix_BlogThreads T", databaseOwner));
                    System.Text.StringBuilder whereClause = new System.Text.StringBuilder();

                    // A null category, zero or a negative number means no category filter.
                    if (categoryID != null && categoryID > 0)
                    {
                        // GetAllChilds is called with false as its second argument for the blog
                        // application's category tree. Its results are appended after the
                        // requested ID.
                        List<SiteCategory> childCategories = SiteCategories.Instance(ApplicationIDs.Instance().Blog()).GetAllChilds((int)categoryID, false);
                        System.Text.StringBuilder categoryIDString = new System.Text.StringBuilder();
                        // The requested category always leads the list, so even with no children
                        // the IN clause has at least one value.
                        categoryIDString.Append(categoryID);
                        if (childCategories != null && childCategories.Count > 0)
                        {
                            foreach (SiteCategory category in childCategories)
                                categoryIDString.AppendFormat(",{0}", category.CategoryID);
                        }

                        // Produces an IN list such as " and T.SiteCategoryID in (5,8,9) " for
                        // category 5 with children 8 and 9. Every piece of the WHERE text starts
                        // with " and " so the first one can be trimmed later.
                        whereClause.AppendFormat(@" and T.SiteCategoryID in ({0}) ",
                                categoryIDString.ToString());
                    }

                    // A tag filter adds a join to the tag link table, matched on the thread ID,
                    // and a condition on the tag name inside a quoted literal.
                    if (!string.IsNullOrEmpty(tagName))
                    {
                        fromClause.AppendFormat(@"  join {0}.pribenix_BlogThreadsInUserTags IIUT on IIUT.ItemID = T.ThreadID ", databaseOwner);
                        // The tag name is placed in single quotes after EscapeSqlString has
                        // doubled any quote inside it.
                        whereClause.AppendFormat(@" and IIUT.TagName = '{0}' ", EscapeSqlString(tagName));
                    }

                    // A null privacy value adds no privacy condition at all, so threads of every
                    // privacy status are included.
                    if (privacyStatusForDisplay != null)
                    {
                        switch (privacyStatusForDisplay)
                        {
                            // These four single statuses compare PrivacyStatus for equality with
                            // the enum's integer value.
                            case PrivacyStatusesForDisplay.Private:
                            case PrivacyStatusesForDisplay.Public:
                            case PrivacyStatusesForDisplay.Friend:
                            case PrivacyStatusesForDisplay.Personal:
                                whereClause.AppendFormat(@" and PrivacyStatus={0} ", (int)privacyStatusForDisplay);
                                break;
                            // These two combined values compare with greater-than against their
                            // own integer value. They therefore match every stored status numbered
                            // above them, and the result depends on how the enum values are
                            // numbered. Any enum value not listed in this switch adds no
                            // condition.
                            case PrivacyStatusesForDisplay.PrivateOrFriend:
                            case PrivacyStatusesForDisplay.PrivateOrPersonal:
                                whereClause.AppendFormat(@" and PrivacyStatus > {0} ", (int)privacyStatusForDisplay);
                                break;
                        }
                    }
                    // Auditing status is handled the same way as privacy: equality for the four
                    // single states, greater-than for the two combined ones, and no condition for
                    // null or unlisted values.
                    if (auditingStatusForDisplay != null)
                    {
                        switch (auditingStatusForDisplay)
                        {
                            case AuditingStatusesForDisplay.Pending:
                            case AuditingStatusesForDisplay.Checked:
                            case AuditingStatusesForDisplay.DisabledChecked:
                            case AuditingStatusesForDisplay.ReportedChecked:
                                whereClause.AppendFormat(@" and AuditingStatus={0} ", (int)auditingStatusForDisplay);
                                break;
                            case AuditingStatusesForDisplay.DisabledCheckedOrReportedChecked:
                            case AuditingStatusesForDisplay.ReportedCheckedOrReportedDisabledChecked:
                                whereClause.AppendFormat(@" and AuditingStatus > {0} ", (int)auditingStatusForDisplay);
                                break;
                        }
                    }

                    // The ORDER BY text is passed as a parameter. Every branch sorts descending,
                    // and most end on a column that identifies the thread.
                    string orderField = "";
                    switch (sortBy)
                    {
                        // Rows are sorted by SpecialOrder first, so threads with a higher sticky
                        // order come first. Ties within the same SpecialOrder are broken by newest
                        // ID.
                        case BlogThreadSortBy.StickyAndMostRecent:
                            orderField = "SpecialOrder desc, ThreadID desc";
                            break;
                        case BlogThreadSortBy.TotalReplies:
                            orderField = "CommentCount desc";
                            break;
                        case BlogThreadSortBy.TotalViews:
                            orderField = "HitTimes desc";
                            break;
                        case BlogThreadSortBy.TotalRatings:
                            orderField = "TotalRatings desc";
                            break;
                        // Any other sort value, including one added to the enum later, falls back
                        // to newest thread ID first.
                        default:
                            orderField = "ThreadID desc";
                            break;
                    }

                    // Every condition was added with a leading " and " (five characters), so
                    // removing the first five drops the extra connector. For example " and
                    // PrivacyStatus=1  and AuditingStatus=2 " becomes "PrivacyStatus=1  and
                    // AuditingStatus=2 ". When no filter applied, the text stays empty.
                    if (whereClause.Length > 0)
                        whereClause.Remove(0, 5);
                    // Page index 0 and page size maxRecords make this a single top-N request, and
                    // @MaxRecords receives the same number.
                    cmd.Parameters.Add("@PageIndex", SqlDbType.Int).Value = 0;
                    cmd.Parameters.Add("@PageSize", SqlDbType.Int).Value = maxRecords;
                    cmd.Parameters.Add("@FromClause", SqlDbType.VarChar, 1024).Value = fromClause.ToString();
                    // Only ThreadID is selected. Callers load the full threads separately from the
                    // returned IDs.
                    cmd.Parameters.Add("@SelectFields", SqlDbType.VarChar, 512).Value = "ThreadID";
                    cmd.Parameters.Add("@WhereClause", SqlDbType.NVarChar, 4000).Value = whereClause.ToString();
                    cmd.Parameters.Add("@OrderByClause", SqlDbType.VarChar, 256).Value = orderField;
                    // The NotIn variant of the paging procedure takes a unique field and a full
                    // ORDER BY text instead of the single sort field used by
                    // pribenix_Common_GetPagingRecords.
                    cmd.Parameters.Add("@UniqueField", SqlDbType.VarChar, 512).Value = "ThreadID";
                    // No count is requested. The @TotalRecords output below is declared but never
                    // read here.
                    cmd.Parameters.Add("@ReturnRecordCount", SqlDbType.Bit).Value = false;
                    cmd.Parameters.Add("@MaxRecords", SqlDbType.Int).Value = maxRecords;
                    cmd.Parameters.Add("@TotalRecords", SqlDbType.Int).Direction = ParameterDirection.Output;

                    List<int> iDs = new List<int>();

                    connection.Open();
                    // The IDs are collected in the order the procedure returns them, with no
                    // reversal step in this method.
                    using (SqlDataReader reader = cmd.ExecuteReader(CommandBehavior.CloseConnection))
                    {
                        while (reader.Read())
                        {
                            iDs.Add(Convert.ToInt32(reader["ThreadID"]));
                        }
                        reader.Close();
                    }

                    connection.Close();
                    // Built with the ID list only, so no total is attached to this block.
                    BlockPagingID blockPagingID = new BlockPagingID(iDs);
                    return blockPagingID;
                }
            }
        }
        /// <summary>
        /// Lists thread IDs for administration, optionally narrowed by owner, auditing status and a
        /// subject substring. It reads from the writable connection, returns one page in descending
        /// ThreadID order, and includes the total match count.
        /// </summary>
        public override BlockPagingID GetBlogThreadIDsForAdmin(int maxRecords, int pageSize, int pageIndex, AuditingStatusesForDisplay? auditingStatusForDisplay, int ownerUserID, string subjectKeywords)
        {
            // The admin listing reads from the writable side rather than the read-only one.
            using (SqlConnection connection = GetWritableConnection())
            {
                using (SqlCommand cmd = new SqlCommand(databaseOwner + ".pribenix_Common_GetPagingRecords", connection))
                {
                    cmd.CommandType = System.Data.CommandType.StoredProcedure;

                    System.Text.StringBuilder fromClause = new System.Text.StringBuilder();
                    // The with (nolock) table hint lets the scan read rows that are not yet
                    // committed, without waiting on writers' locks.
                    fromClause.AppendFormat(@"{0}.pribenix_BlogThreads T with (nolock)",
                                        databaseOwner);
                    System.Text.StringBuilder whereClause = new System.Text.StringBuilder();


                    // A zero or negative owner ID means every owner. A positive ID is written into
                    // the SQL text as a number.
                    if (ownerUserID > 0)
                        whereClause.AppendFormat(@" and T.OwnerUserID = {0} ", ownerUserID);

                    if (auditingStatusForDisplay != null)
                    {
                        switch (auditingStatusForDisplay)
                        {
                            case AuditingStatusesForDisplay.Pending:
                            case AuditingStatusesForDisplay.Checked:
                            case AuditingStatusesForDisplay.DisabledChecked:
                            case AuditingStatusesForDisplay.ReportedChecked:
                                whereClause.AppendFormat(@" and AuditingStatus={0} ", (int)auditingStatusForDisplay);
                                break;
                            case AuditingStatusesForDisplay.DisabledCheckedOrReportedChecked:
                            case AuditingStatusesForDisplay.ReportedCheckedOrReportedDisabledChecked:
                                whereClause.AppendFormat(@" and AuditingStatus > {0} ", (int)auditingStatusForDisplay);
                                break;
                        }
                    }

                    // Adds a substring match on the subject. The keywords go between % wildcards
                    // after their single quotes are doubled.
                    if (!string.IsNullOrEmpty(subjectKeywords))
                    {
                        whereClause.AppendFormat(@" and T.Subject like '%{0}%' ",
                            EscapeSqlString(subjectKeywords));
                    }

                    if (whereClause.Length > 0)
                        whereClause.Remove(0, 5);
                    // Callers pass a page number counted from 1, and it is sent minus one. So page
                    // 3 goes out as 2, which lines up with the 0 that the top-N queries send for
                    // their first page.
                    cmd.Parameters.Add("@PageIndex", SqlDbType.Int).Value = pageIndex - 1;
                    cmd.Parameters.Add("@PageSize", SqlDbType.Int).Value = pageSize;
                    cmd.Parameters.Add("@FromClause", SqlDbType.VarChar, 1024).Value = fromClause.ToString();
                    // The alias-qualified column is selected, but the reader below reads it back
                    // under its plain name ThreadID.
                    cmd.Parameters.Add("@SelectFields", SqlDbType.VarChar, 512).Value = "T.ThreadID";
                    cmd.Parameters.Add("@WhereClause", SqlDbType.NVarChar, 4000).Value = whereClause.ToString();
                    // This procedure takes a single sort field and a descending flag. Here the
                    // order is newest thread ID first.
                    cmd.Parameters.Add("@SortField", SqlDbType.VarChar, 256).Value = "T.ThreadID";
                    cmd.Parameters.Add("@SortFieldIsDesc", SqlDbType.Bit).Value = true;
                    // With this flag on, @TotalRecords comes back as an output and ends up in the
                    // returned block.
                    cmd.Parameters.Add("@ReturnRecordCount", SqlDbType.Bit).Value = true;
                    cmd.Parameters.Add("@MaxRecords", SqlDbType.Int).Value = maxRecords;
                    // @ReverseOrder is an output the procedure sets. When it is true, the code
                    // below reverses the rows before returning them.
                    cmd.Parameters.Add("@TotalRecords", SqlDbType.Int).Direction = ParameterDirection.Output;
                    cmd.Parameters.Add("@ReverseOrder", SqlDbType.Bit).Direction = ParameterDirection.Output;

                    List<int> iDs = new List<int>();

                    connection.Open();
                    // Every row is read before the output parameters are used. Output values are
                    // only filled in once the reader is closed.
                    using (SqlDataReader reader = cmd.ExecuteReader(CommandBehavior.CloseConnection))
                    {
                        while (reader.Read())
                        {
                            iDs.Add(Convert.ToInt32(reader["ThreadID"]));
                        }
                        reader.Close();
                    }
                    // Read only after the reader's using block has closed the reader, which is
                    // when SqlClient makes output values available.
                    int totalRecords = Convert.ToInt32(cmd.Parameters["@TotalRecords"].Value);
                    bool isReverseOrder = Convert.ToBoolean(cmd.Parameters["@ReverseOrder"].Value);
                    connection.Close();
                    // When the procedure reports reversed rows, the list is flipped in place. For
                    // example, rows 10, 11, 12 with @ReverseOrder true come back as 12, 11, 10,
                    // matching the requested descending order.
                    if (isReverseOrder)
                        iDs.Reverse();
                    // Unlike the top-N methods, this block carries the total match count as well
                    // as the page of IDs.
                    BlockPagingID blockPagingID = new BlockPagingID(iDs, totalRecords);
                    return blockPagingID;
                }
            }
        }
        /// <summary>
        /// Get threadIDs of BlogThreads about owner user.
        /// </summary>
        public override BlockPagingID GetBlogThreadIDs(int ownerUserID, string tagName, int? userCategoryID, PrivacyStatusesForDisplay? privacyStatusForDisplay, AuditingStatusesForDisplay? auditingStatusForDisplay, bool readFromWriteDB, int maxRecords, int pageSize, int pageIndex)
        {
            // Lists one page of thread IDs, optionally narrowed by owner, tag, user category,
            // privacy and auditing status. The readFromWriteDB flag chooses the connection. The
            // result includes the total count.
            using (SqlConnection connection = readFromWriteDB ? GetWritableConnection() : GetReadOnlyConnection())
            {
                using (SqlCommand cmd = new SqlCommand(databaseOwner + ".pribenix_Common_GetPagingRecords", connection))
                {
                    cmd.CommandType = System.Data.CommandType.StoredProcedure;

                    System.Text.StringBuilder fromClause = new System.Text.StringBuilder();
                    fromClause.AppendFormat(@"{0}.pribenix_BlogThreads T with (nolock)", databaseOwner);

                    System.Text.StringBuilder whereClause = new System.Text.StringBuilder();

                    // Zero or a negative number skips the owner filter. The owner ID also decides
                    // how a tag name is handled below.
                    if (ownerUserID > 0)
                        whereClause.AppendFormat(@" and T.OwnerUserID = {0} ", ownerUserID);

                    // An empty tag adds no join. A non-empty tag is handled differently depending
                    // on whether an owner is known.
                    if (!string.IsNullOrEmpty(tagName))
                    {
                        // With a known owner, the tag is first looked up through
                        // BlogThreadTagManager for that user.
                        if (ownerUserID > 0)
                        {
                            BlogThreadTagManager manager = BlogThreadTagManager.Instance();
                            // The lookup is called with the tag text, the owner ID and true.
                            UserTag tag = manager.GetUserTag(tagName, ownerUserID, true);
                            // If the owner has no such tag, an empty block is returned at once,
                            // without a total. The connection has not been opened yet, and the
                            // using block still disposes it.
                            if (tag == null)
                                return new BlockPagingID(new List<int>());

                            fromClause.AppendFormat(@"  join {0}.pribenix_BlogThreadsInUserTags IIUT on IIUT.ItemID = T.ThreadID ", databaseOwner);
                            // The name stored on the found tag is used in the filter, not the text
                            // the caller typed.
                            whereClause.AppendFormat(@" and IIUT.TagName = '{0}' ", EscapeSqlString(tag.TagName));
                        }
                        else
                        {
                            fromClause.AppendFormat(@"  join {0}.pribenix_BlogThreadsInUserTags IIUT on IIUT.ItemID = T.ThreadID ", databaseOwner);
                            // Without an owner, the caller's tag text is used directly. The N
                            // prefix makes it an nvarchar literal, so non-Latin tag names keep
                            // their characters.
                            whereClause.AppendFormat(@" and IIUT.TagName = N'{0}' ", EscapeSqlString(tagName));
                        }

                    }

                    // Privacy filtering works as in GetBlogThreadIDsSortBy, but qualifies the
                    // column with the T alias.
                    if (privacyStatusForDisplay != null)
                    {
                        switch (privacyStatusForDisplay)
                        {
                            case PrivacyStatusesForDisplay.Private:
                            case PrivacyStatusesForDisplay.Public:
                            case PrivacyStatusesForDisplay.Friend:
                            case PrivacyStatusesForDisplay.Personal:
                                whereClause.AppendFormat(@" and T.PrivacyStatus={0} ", (int)privacyStatusForDisplay);
                                break;
                            case PrivacyStatusesForDisplay.PrivateOrFriend:
                            case PrivacyStatusesForDisplay.PrivateOrPersonal:
                                whereClause.AppendFormat(@" and T.PrivacyStatus > {0} ", (int)privacyStatusForDisplay);
                                break;
                        }
                    }
                    if (auditingStatusForDisplay != null)
                    {
                        switch (auditingStatusForDisplay)
                        {
                            case AuditingStatusesForDisplay.Pending:
                            case AuditingStatusesForDisplay.Checked:
                            case AuditingStatusesForDisplay.DisabledChecked:
                            case AuditingStatusesForDisplay.ReportedChecked:
                                whereClause.AppendFormat(@" and AuditingStatus={0} ", (int)auditingStatusForDisplay);
                                break;
                            case AuditingStatusesForDisplay.DisabledCheckedOrReportedChecked:
                            case AuditingStatusesForDisplay.ReportedCheckedOrReportedDisabledChecked:
                                whereClause.AppendFormat(@" and AuditingStatus > {0} ", (int)auditingStatusForDisplay);
                                break;
                        }
                    }

                    // A null, zero or negative user category skips the filter. Otherwise the
                    // nullable value is cast and written as a number.
                    if (userCategoryID != null && userCategoryID > 0)
                    {
                        whereClause.AppendFormat(@" and T.UserCategoryID={0} ",
                                (int)userCategoryID);
                    }

                    // All fragments above begin with " and ", so removing five characters leaves a
                    // WHERE text that starts with a condition.
                    if (whereClause.Length > 0)
                        whereClause.Remove(0, 5);
                    // The page number is counted from 1 and sent minus one. Page 1 is sent as 0.
                    cmd.Parameters.Add("@PageIndex", SqlDbType.Int).Value = pageIndex - 1;
                    cmd.Parameters.Add("@PageSize", SqlDbType.Int).Value = pageSize;
                    cmd.Parameters.Add("@FromClause", SqlDbType.VarChar, 1024).Value = fromClause.ToString();
                    cmd.Parameters.Add("@SelectFields", SqlDbType.VarChar, 512).Value = "T.ThreadID";
                    cmd.Parameters.Add("@WhereClause", SqlDbType.NVarChar, 4000).Value = whereClause.ToString();
                    cmd.Parameters.Add("@SortField", SqlDbType.VarChar, 256).Value = "T.ThreadID";
                    cmd.Parameters.Add("@SortFieldIsDesc", SqlDbType.Bit).Value = true;
                    cmd.Parameters.Add("@ReturnRecordCount", SqlDbType.Bit).Value = true;
                    cmd.Parameters.Add("@MaxRecords", SqlDbType.Int).Value = maxRecords;
                    cmd.Parameters.Add("@TotalRecords", SqlDbType.Int).Direction = ParameterDirection.Output;
                    cmd.Parameters.Add("@ReverseOrder", SqlDbType.Bit).Direction = ParameterDirection.Output;

                    List<int> iDs = new List<int>();
                    
                    connection.Open();
                    using (SqlDataReader reader = cmd.ExecuteReader(CommandBehavior.CloseConnection))
                    {
                        while (reader.Read())
                        {
                            iDs.Add(Convert.ToInt32(reader["ThreadID"]));
                        }
                        reader.Close();
                    }
                    // Both outputs are read after the reader's using block has ended, because
                    // SqlClient fills them only once the reader is closed.
                    int totalRecords = Convert.ToInt32(cmd.Parameters["@TotalRecords"].Value);
                    bool isReverseOrder = Convert.ToBoolean(cmd.Parameters["@ReverseOrder"].Value);
                    connection.Close();
                    // Reversal keeps the page in the descending ThreadID order that was requested.
                    if (isReverseOrder)
                        iDs.Reverse();
                    BlockPagingID blockPagingID = new BlockPagingID(iDs, totalRecords);
                    return blockPagingID;
                }
            }
        }

        /// <summary>
        /// Lists one page of thread IDs posted within a given day, month or year. It can also
        /// filter by owner, privacy and auditing status. The date bounds are written as literal
        /// text into the WHERE clause.
        /// </summary>
        public override BlockPagingID GetBlogThreadIDsForDate(int ownerUserID, BlogThreadArchiveTypes blogThreadsListType, DateTime dateFilter, PrivacyStatusesForDisplay? privacyStatusForDisplay, AuditingStatusesForDisplay? auditingStatusForDisplay, int maxRecords, int pageSize, int pageIndex)
        {
            // Reads from the read-only connection only. There is no option to use the writable
            // side.
            using (SqlConnection connection = GetReadOnlyConnection())
            {
                using (SqlCommand cmd = new SqlCommand(databaseOwner + ".pribenix_Common_GetPagingRecords", connection))
                {
                    cmd.CommandType = System.Data.CommandType.StoredProcedure;

                    System.Text.StringBuilder fromClause = new System.Text.StringBuilder();
                    fromClause.AppendFormat(@"{0}.pribenix_BlogThreads T with (nolock)",
                                        databaseOwner);
                    System.Text.StringBuilder whereClause = new System.Text.StringBuilder();


                    if (ownerUserID > 0)
                        whereClause.AppendFormat(@" and T.OwnerUserID = {0} ", ownerUserID);

                    if (privacyStatusForDisplay != null)
                    {
                        switch (privacyStatusForDisplay)
                        {
                            case PrivacyStatusesForDisplay.Private:
                            case PrivacyStatusesForDisplay.Public:
                            case PrivacyStatusesForDisplay.Friend:
                            case PrivacyStatusesForDisplay.Personal:
                                whereClause.AppendFormat(@" and T.PrivacyStatus={0} ", (int)privacyStatusForDisplay);
                                break;
                            case PrivacyStatusesForDisplay.PrivateOrFriend:
                            case PrivacyStatusesForDisplay.PrivateOrPersonal:
                                whereClause.AppendFormat(@" and T.PrivacyStatus > {0} ", (int)privacyStatusForDisplay);
                                break;
                        }
                    }
                    if (auditingStatusForDisplay != null)
                    {
                        switch (auditingStatusForDisplay)
                        {
                            case AuditingStatusesForDisplay.Pending:
                            case AuditingStatusesForDisplay.Checked:
                            case AuditingStatusesForDisplay.DisabledChecked:
                            case AuditingStatusesForDisplay.ReportedChecked:
                                whereClause.AppendFormat(@" and AuditingStatus={0} ", (int)auditingStatusForDisplay);
                                break;
                            case AuditingStatusesForDisplay.DisabledCheckedOrReportedChecked:
                            case AuditingStatusesForDisplay.ReportedCheckedOrReportedDisabledChecked:
                                whereClause.AppendFormat(@" and AuditingStatus > {0} ", (int)auditingStatusForDisplay);
                                break;
                        }
                    }

                    // The date first goes through Utils.ValueHelper.GetSafeSqlDateTime, and all
                    // range bounds are built from the value it returns.
                    DateTime safeDateTime = Utils.ValueHelper.GetSafeSqlDateTime(dateFilter);
                    // Each archive type produces a half-open range, from the start of the period
                    // inclusive up to the start of the next period exclusive. An archive type not
                    // listed here adds no date condition.
                    if (blogThreadsListType == BlogThreadArchiveTypes.Day)
                    {
                        // AddDays handles month and year rollover. The last day of a month gives
                        // the first day of the next month as the upper bound.
                        DateTime tomorrow = safeDateTime.AddDays(1);
                        // Bounds are written as year-month-day with no zero padding, such as
                        // '2020-3-7', built from the date parts, so any time of day on the input
                        // is ignored.
                        whereClause.AppendFormat(@" and T.PostDate >= '{0}' and T.PostDate< '{1}' ",
                            string.Format("{0}-{1}-{2}", safeDateTime.Year, safeDateTime.Month, safeDateTime.Day),
                            string.Format("{0}-{1}-{2}", tomorrow.Year, tomorrow.Month, tomorrow.Day));
                    }
                    else if (blogThreadsListType == BlogThreadArchiveTypes.Month)
                    {
                        // AddMonths rolls December over to January of the next year. Month 12 of
                        // year Y gives bounds 'Y-12-1' and '(Y+1)-1-1'.
                        DateTime nextMonth = safeDateTime.AddMonths(1);
                        whereClause.AppendFormat(@" and T.PostDate >= '{0}' and T.PostDate< '{1}' ",
                            string.Format("{0}-{1}-1", safeDateTime.Year, safeDateTime.Month),
                            string.Format("{0}-{1}-1", nextMonth.Year, nextMonth.Month));
                    }
                    else if (blogThreadsListType == BlogThreadArchiveTypes.Year)
                    {
                        // The year range runs from January 1 of the year up to January 1 of the
                        // following year.
                        whereClause.AppendFormat(@" and T.PostDate >= '{0}' and T.PostDate< '{1}' ",
                            string.Format("{0}-1-1", safeDateTime.Year),
                            string.Format("{0}-1-1", safeDateTime.Year + 1));
                    }

                    // The date condition also starts with " and ", so trimming five characters is
                    // correct whichever filters were added.
                    if (whereClause.Length > 0)
                        whereClause.Remove(0, 5);
                    cmd.Parameters.Add("@PageIndex", SqlDbType.Int).Value = pageIndex - 1;
                    cmd.Parameters.Add("@PageSize", SqlDbType.Int).Value = pageSize;
                    cmd.Parameters.Add("@FromClause", SqlDbType.VarChar, 1024).Value = fromClause.ToString();
                    cmd.Parameters.Add("@SelectFields", SqlDbType.VarChar, 512).Value = "T.ThreadID";
                    cmd.Parameters.Add("@WhereClause", SqlDbType.NVarChar, 4000).Value = whereClause.ToString();
                    cmd.Parameters.Add("@SortField", SqlDbType.VarChar, 256).Value = "T.ThreadID";
                    cmd.Parameters.Add("@SortFieldIsDesc", SqlDbType.Bit).Value = true;
                    cmd.Parameters.Add("@ReturnRecordCount", SqlDbType.Bit).Value = true;
                    cmd.Parameters.Add("@MaxRecords", SqlDbType.Int).Value = maxRecords;
                    cmd.Parameters.Add("@TotalRecords", SqlDbType.Int).Direction = ParameterDirection.Output;
                    cmd.Parameters.Add("@ReverseOrder", SqlDbType.Bit).Direction = ParameterDirection.Output;

                    List<int> iDs = new List<int>();

                    connection.Open();
                    using (SqlDataReader reader = cmd.ExecuteReader(CommandBehavior.CloseConnection))
                    {
                        while (reader.Read())
                        {
                            iDs.Add(Convert.ToInt32(reader["ThreadID"]));
                        }
                        reader.Close();
                    }
                    // The outputs are read only after the reader has been disposed, which is when
                    // SqlClient makes them available.
                    int totalRecords = Convert.ToInt32(cmd.Parameters["@TotalRecords"].Value);
                    bool isReverseOrder = Convert.ToBoolean(cmd.Parameters["@ReverseOrder"].Value);
                    connection.Close();
                    if (isReverseOrder)
                        iDs.Reverse();
                    BlockPagingID blockPagingID = new BlockPagingID(iDs, totalRecords);
                    return blockPagingID;
                }
            }
        }

        /// <summary>
        /// Updates multiple BlogThreads' auditing status with auditingStatus. 
        /// </summary>
        public override void UpdateThreadAuditingStatus(List<int> threadIDs, AuditingStatuses auditingStatus)
        {

            // Runs the procedure once for each ID over a single open connection. The calls are not
            // wrapped in a transaction, so if one throws, earlier IDs stay updated and the rest
            // are not attempted.
            using (SqlConnection connection = GetWritableConnection())
            {
                SqlCommand cmd = new SqlCommand(databaseOwner + ".pribenix_BlogThread_UpdateAuditingStatus", connection);
                cmd.CommandType = CommandType.StoredProcedure;
                // The parameter is declared once without a value and given a new ID on each pass.
                // The status value stays the same for every call.
                cmd.Parameters.Add("@ThreadID", SqlDbType.Int);
                cmd.Parameters.Add("@AuditingStatus", SqlDbType.Int).Value = (int)auditingStatus;
                // The connection is opened even when the list is empty, and then closed without
                // any call being made. A null list throws when the foreach starts.
                connection.Open();
                // IDs are sent in list order. A repeated ID is simply updated again with the same
                // status.
                foreach (int threadID in threadIDs)
                {
                    cmd.Parameters["@ThreadID"].Value = threadID;
                    cmd.ExecuteNonQuery();
                }
                connection.Close();
            }

        }
        /// <summary>
        /// Updates multiple BlogThreads' privacy status with privacyStatus 
        /// </summary>
        public override void UpdateThreadPrivacyStatus(List<int> threadIDs, PrivacyStatuses privacyStatus)
        {

            // Same per-ID loop as the auditing update: one open connection, one procedure call per
            // thread, a fixed privacy value and no transaction around the batch.
            using (SqlConnection connection = GetWritableConnection())
            {
                SqlCommand cmd = new SqlCommand(databaseOwner + ".pribenix_BlogThread_UpdatePrivacyStatus", connection);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("@ThreadID", SqlDbType.Int);
                cmd.Parameters.Add("@PrivacyStatus", SqlDbType.Int).Value = (int)privacyStatus;
                connection.Open();
                foreach (int threadID in threadIDs)
                {
                    cmd.Parameters["@ThreadID"].Value = threadID;
                    cmd.ExecuteNonQuery();
                }
                connection.Close();
            }

        }

        /// <summary>
        /// Update multiple threads for site category
        /// </summary>
        public override void UpdateThreadsSiteCategory(List<int> threadIDs, int siteCategoryID)
        {
            // Moves each listed thread to one site category with one procedure call per ID. The
            // calls share a connection but commit separately.
            using (SqlConnection connection = GetWritableConnection())
            {
                SqlCommand cmd = new SqlCommand(databaseOwner + ".pribenix_BlogThread_UpdateSiteCategory", connection);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("@ThreadID", SqlDbType.Int);
                cmd.Parameters.Add("@SiteCategoryID", SqlDbType.Int).Value = siteCategoryID;
                connection.Open();
                foreach (int threadID in threadIDs)
                {
                    cmd.Parameters["@ThreadID"].Value = threadID;
                    cmd.ExecuteNonQuery();
                }
                connection.Close();
            }
        }

        /// <summary>
        /// Update multiple threads for user category
        /// </summary>
        public override void UpdateThreadsUserCategory(List<int> threadIDs, int userCategoryID)
        {
            // Sets each listed thread's user category with one call per ID, in the same way as the
            // site category update.
            using (SqlConnection connection = GetWritableConnection())
            {
                SqlCommand cmd = new SqlCommand(databaseOwner + ".pribenix_BlogThread_UpdateUserCategory", connection);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("@ThreadID", SqlDbType.Int);
                cmd.Parameters.Add("@UserCategoryID", SqlDbType.Int).Value = userCategoryID;
                connection.Open();
                foreach (int threadID in threadIDs)
                {
                    cmd.Parameters["@ThreadID"].Value = threadID;
                    cmd.ExecuteNonQuery();
                }
                connection.Close();
            }
        }

        /// <summary>
        /// Update multiple threads' special order for sticky.
        /// </summary>
        public override void SetSticky(List<int> threadIDs, int specialOrder)
        {
            // Gives every listed thread the same SpecialOrder value, the column that the sticky
            // sort orders by first, with one call per ID.
            using (SqlConnection connection = GetWritableConnection())
            {
                SqlCommand cmd = new SqlCommand(databaseOwner + ".pribenix_BlogThread_SetSticky", connection);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("@ThreadID", SqlDbType.Int);
                cmd.Parameters.Add("@SpecialOrder", SqlDbType.Int).Value = specialOrder;
                connection.Open();
                foreach (int threadID in threadIDs)
                {
                    cmd.Parameters["@ThreadID"].Value = threadID;
                    cmd.ExecuteNonQuery();
                }
                connection.Close();
            }
        }

        /// <summary>
        /// Update multiple threads' essential status(isEssential).
        /// </summary>
        public override void SetEssential(List<int> threadIDs, bool isEssential)
        {
            // Sets or clears the essential flag for each listed thread with one procedure call per
            // ID.
            using (SqlConnection connection = GetWritableConnection())
            {
                SqlCommand cmd = new SqlCommand(databaseOwner + ".pribenix_BlogThread_SetEssential", connection);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("@ThreadID", SqlDbType.Int);
                // Both branches bind the same boolean that was passed in, so the parameter always
                // equals isEssential.
                if (isEssential)
                    cmd.Parameters.Add("@IsEssential", SqlDbType.Bit).Value = true;
                else
                    cmd.Parameters.Add("@IsEssential", SqlDbType.Bit).Value = false;
                connection.Open();
                foreach (int threadID in threadIDs)
                {
                    cmd.Parameters["@ThreadID"].Value = threadID;
                    cmd.ExecuteNonQuery();
                }
                connection.Close();
            }
        }
        #endregion

        #region BlogComment members

        /// <summary>
        ///  Creates a new comment or updates an existing comment.
        /// </summary>
        public override BlogComment CreateUpdateComment(BlogComment post, DataProviderAction action)
        {
            // Creates or updates a comment in one procedure, following the same pattern as
            // CreateUpdateThread. On create, the new PostID comes back through an output parameter
            // and is written onto the comment object.
            using (SqlConnection connection = GetWritableConnection())
            {
                SqlCommand cmd = new SqlCommand(databaseOwner + ".pribenix_BlogComment_CreateUpdate", connection);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("@Action", SqlDbType.Int).Value = (int)action;
                // On create, the comment's current PostID is ignored and filled from the output
                // afterwards. On update, it identifies the row to change.
                if (action == DataProviderAction.Create)
                    cmd.Parameters.Add("@PostID", SqlDbType.Int).Direction = ParameterDirection.Output;
                else
                    cmd.Parameters.Add("@PostID", SqlDbType.Int).Value = post.PostID;

                cmd.Parameters.Add("@ThreadID", SqlDbType.Int).Value = post.ThreadID;
                cmd.Parameters.Add("@ParentID", SqlDbType.Int).Value = post.ParentID;
                cmd.Parameters.Add("@OwnerUserID", SqlDbType.Int).Value = post.OwnerUserID;
                cmd.Parameters.Add("@UserID", SqlDbType.Int).Value = post.UserID;
                cmd.Parameters.Add("@Author", SqlDbType.NVarChar, 256).Value = post.Author;
                // Unlike the thread path, the body is sent unchanged for both create and update,
                // with no conversion of empty text to DBNull.
                cmd.Parameters.Add("@Body", SqlDbType.NText).Value = post.Body;
                cmd.Parameters.Add("@Subject", SqlDbType.NChar, 256).Value = post.Subject;
                // Extra comment properties travel as parallel name and value texts, just as they
                // do for threads.
                SerializerData serializerData = post.GetSerializerData();
                cmd.Parameters.Add("@PropertyNames", SqlDbType.NText).Value = serializerData.Keys;
                cmd.Parameters.Add("@PropertyValues", SqlDbType.NText).Value = serializerData.Values;
                cmd.Parameters.Add("@IsApproved", SqlDbType.Bit).Value = post.IsApproved;
                cmd.Parameters.Add("@AuditingStatus", SqlDbType.Int).Value = (int)post.AuditingStatus;
                cmd.Parameters.Add("@TitleUrl", SqlDbType.NVarChar, 256).Value = post.TitleUrl;
                cmd.Parameters.Add("@UserHostAddress", SqlDbType.NVarChar, 64).Value = post.UserHostAddress;
                
                connection.Open();
                cmd.ExecuteNonQuery();
                connection.Close();

                // Only creates are fixed up. An update returns the object as passed in.
                if (action == DataProviderAction.Create)
                {
                    try
                    {
                        post.PostDate = DateTime.Now;
                        // If converting the output value fails, the exception is swallowed and
                        // PostID keeps its earlier value. PostDate has already been set from the
                        // local clock by then.
                        post.PostID = Convert.ToInt32(cmd.Parameters["@PostID"].Value);
                    }
                    catch
                    {
                    }
                }

                return post;
            }
        }
        /// <summary>
        /// Deletes an existing comment
        /// </summary>
        public override void DeleteComment(int postID)
        {
            // Deletes one comment by ID through its procedure. Nothing is checked or returned.
            using (SqlConnection connection = GetWritableConnection())
            {
                SqlCommand cmd = new SqlCommand(databaseOwner + ".pribenix_BlogComment_Delete", connection);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("@PostID", SqlDbType.Int).Value = postID;
                connection.Open();
                cmd.ExecuteNonQuery();
                connection.Close();
            }
        }

        /// <summary>
        /// Approve comments
        /// </summary>
        public override void ApproveComments(List<int> postIDs, bool isApproved)
        {
            // Sets the approval flag for each listed comment, with one procedure call per ID over
            // one connection and no surrounding transaction.
            using (SqlConnection connection = GetWritableConnection())
            {
                SqlCommand cmd = new SqlCommand(databaseOwner + ".pribenix_BlogComment_Approve", connection);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("@PostID", SqlDbType.Int);
                cmd.Parameters.Add("@IsApproved", SqlDbType.Bit);
                connection.Open();
                foreach (int postID in postIDs)
                {
                    cmd.Parameters["@PostID"].Value = postID;
                    // The same isApproved value is assigned on every pass, so all listed comments
                    // end up with one setting.
                    cmd.Parameters["@IsApproved"].Value = isApproved;
                    cmd.ExecuteNonQuery();
                }
                connection.Close();
            }
        }

        /// <summary>
        /// Update comments's auditing status to auditingStatus 
        /// </summary>
        public override void UpdateCommentAuditingStatus(List<int> postIDs, AuditingStatuses auditingStatus)
        {

            // Updates the auditing status comment by comment, with one call per ID and a fixed
            // status value.
            using (SqlConnection connection = GetWritableConnection())
            {
                SqlCommand cmd = new SqlCommand(databaseOwner + ".pribenix_BlogComment_UpdateAuditingStatus", connection);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("@PostID", SqlDbType.Int);
                cmd.Parameters.Add("@AuditingStatus", SqlDbType.Int).Value = (int)auditingStatus;
                connection.Open();
                foreach (int postID in postIDs)
                {
                    cmd.Parameters["@PostID"].Value = postID;
                    cmd.ExecuteNonQuery();
                }
                connection.Close();
            }

        }

        /// <summary>
        /// Retrieves an existing blog comment.
        /// </summary>
        public override BlogComment GetBlogComment(int postID)
        {
            // Reads through the read-only connection and returns null when no comment row is
            // found.
            using (SqlConnection connection = GetReadOnlyConnection())
            {
                SqlCommand cmd = new SqlCommand(databaseOwner + ".pribenix_BlogComment_Get", connection);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("@PostID", SqlDbType.Int).Value = postID;
                BlogComment post = null;

                connection.Open();
                // SingleRow tells the provider that only one row is needed. CloseConnection ties
                // the connection's closing to the reader's disposal.
                using (SqlDataReader reader = cmd.ExecuteReader(CommandBehavior.SingleRow | CommandBehavior.CloseConnection))
                {
                    if (reader.Read())
                        post = BlogDataProvider.PopulateBlogCommentFromIDataReader(reader);
                    reader.Close();
                }
                connection.Close();
                return post;
            }
        }

        /// <summary>
        /// Returns one page of IDs of top-level comments on a thread, those with ParentID zero or
        /// below, in ascending PostID order, with the total count. The auditing filter is not
        /// nullable here.
        /// </summary>
        public override BlockPagingID GetBlogCommentIDsOfThread(AuditingStatusesForDisplay auditingStatusForDisplay, int maxRecords, int pageSize, int pageIndex, int threadID)
        {
            using (SqlConnection connection = GetReadOnlyConnection())
            {
                using (SqlCommand cmd = new SqlCommand(databaseOwner + ".pribenix_Common_GetPagingRecords", connection))
                {
                    cmd.CommandType = System.Data.CommandType.StoredProcedure;
                    System.Text.StringBuilder fromClause = new System.Text.StringBuilder();
                    fromClause.AppendFormat(@"{0}.pribenix_BlogComments C with (nolock)",
                                            databaseOwner);
                    // The WHERE text starts with a fixed thread condition and no leading " and ",
                    // so it is never trimmed. The audit fragments appended after it keep their own
                    // " and ".
                    string whereClause = string.Format(@" C.ThreadID = {0} and C.ParentID <= 0 ",
                                                        threadID);
                    // As in the other audit switches, the single states compare for equality and
                    // the combined ones use greater-than. An unlisted value leaves only the thread
                    // condition.
                    switch (auditingStatusForDisplay)
                    {
                        case AuditingStatusesForDisplay.Pending:
                        case AuditingStatusesForDisplay.Checked:
                        case AuditingStatusesForDisplay.DisabledChecked:
                        case AuditingStatusesForDisplay.ReportedChecked:
                            whereClause += string.Format(@" and AuditingStatus={0} ", (int)auditingStatusForDisplay);
                            break;
                        case AuditingStatusesForDisplay.DisabledCheckedOrReportedChecked:
                        case AuditingStatusesForDisplay.ReportedCheckedOrReportedDisabledChecked:
                            whereClause += string.Format(@" and AuditingStatus > {0} ", (int)auditingStatusForDisplay);
                            break;
                    }
                    // The page number is counted from 1, so page 1 is sent as 0.
                    cmd.Parameters.Add("@PageIndex", SqlDbType.Int).Value = pageIndex - 1;
                    cmd.Parameters.Add("@PageSize", SqlDbType.Int).Value = pageSize;
                    cmd.Parameters.Add("@FromClause", SqlDbType.VarChar, 1024).Value = fromClause.ToString();
                    cmd.Parameters.Add("@SelectFields", SqlDbType.VarChar, 512).Value = "C.PostID";
                    cmd.Parameters.Add("@WhereClause", SqlDbType.NVarChar, 4000).Value = whereClause;
                    cmd.Parameters.Add("@SortField", SqlDbType.VarChar, 256).Value = "C.PostID";
                    // Ascending order lists comments oldest ID first, unlike the thread listings,
                    // which are newest first.
                    cmd.Parameters.Add("@SortFieldIsDesc", SqlDbType.Bit).Value = false;
                    cmd.Parameters.Add("@ReturnRecordCount", SqlDbType.Bit).Value = true;
                    cmd.Parameters.Add("@MaxRecords", SqlDbType.Int).Value = maxRecords;
                    cmd.Parameters.Add("@TotalRecords", SqlDbType.Int).Direction = ParameterDirection.Output;
                    cmd.Parameters.Add("@ReverseOrder", SqlDbType.Bit).Direction = ParameterDirection.Output;

                    List<int> iDs = new List<int>();

                    connection.Open();
                    using (SqlDataReader reader = cmd.ExecuteReader(CommandBehavior.CloseConnection))
                    {
                        while (reader.Read())
                        {
                            iDs.Add(Convert.ToInt32(reader["PostID"]));
                        }
                        reader.Close();
                    }
                    int totalRecords = Convert.ToInt32(cmd.Parameters["@TotalRecords"].Value);
                    bool isReverseOrder = Convert.ToBoolean(cmd.Parameters["@ReverseOrder"].Value);
                    connection.Close();
                    if (isReverseOrder)
                        iDs.Reverse();
                    BlockPagingID blockPagingID = new BlockPagingID(iDs, totalRecords);
                    return blockPagingID;
                }
            }
        }

        /// <summary>
        /// Gets IDs of comments about an owner user.
        /// </summary>
        public override BlockPagingID GetBlogCommentIDs(int ownerUserID, ApprovalStatuses? approvalStatus, AuditingStatusesForDisplay? auditingStatusForDisplay, bool readFromWriteDB, int maxRecords, int pageSize, int pageIndex)
        {
            // Lists one page of comment IDs, optionally narrowed by owner, approval state and
            // auditing status, in descending PostID order. The readFromWriteDB flag chooses the
            // connection.
            using (SqlConnection connection = readFromWriteDB ? GetWritableConnection() : GetReadOnlyConnection())
            {
                using (SqlCommand cmd = new SqlCommand(databaseOwner + ".pribenix_Common_GetPagingRecords", connection))
                {
                    cmd.CommandType = System.Data.CommandType.StoredProcedure;
                    System.Text.StringBuilder fromClause = new System.Text.StringBuilder();
                    fromClause.AppendFormat(@"{0}.pribenix_BlogComments C with (nolock)", databaseOwner);

                    System.Text.StringBuilder whereClause = new System.Text.StringBuilder();

                    // A zero or negative owner ID means comments of every owner. A positive ID is
                    // written into the text as a number.
                    if (ownerUserID > 0)
                        whereClause.AppendFormat(@" and C.OwnerUserID = {0} ", ownerUserID);

                    // The approval enum is written as its integer value and compared with the
                    // IsApproved column.
                    if (approvalStatus != null)
                        whereClause.AppendFormat(@" and C.IsApproved = {0} ", (int)approvalStatus);

                    if (auditingStatusForDisplay != null)
                    {
                        switch (auditingStatusForDisplay)
                        {
                            case AuditingStatusesForDisplay.Pending:
                            case AuditingStatusesForDisplay.Checked:
                            case AuditingStatusesForDisplay.DisabledChecked:
                            case AuditingStatusesForDisplay.ReportedChecked:
                                whereClause.AppendFormat(@" and AuditingStatus={0} ", (int)auditingStatusForDisplay);
                                break;
                            case AuditingStatusesForDisplay.DisabledCheckedOrReportedChecked:
                            case AuditingStatusesForDisplay.ReportedCheckedOrReportedDisabledChecked:
                                whereClause.AppendFormat(@" and AuditingStatus > {0} ", (int)auditingStatusForDisplay);
                                break;
                        }
                    }

                    // Every fragment starts with " and ", so five characters are removed. With no
                    // filters, an empty WHERE text is sent.
                    if (whereClause.Length > 0)
                        whereClause.Remove(0, 5);

                    cmd.Parameters.Add("@PageIndex", SqlDbType.Int).Value = pageIndex - 1;
                    cmd.Parameters.Add("@PageSize", SqlDbType.Int).Value = pageSize;
                    cmd.Parameters.Add("@FromClause", SqlDbType.VarChar, 1024).Value = fromClause.ToString();
                    cmd.Parameters.Add("@SelectFields", SqlDbType.VarChar, 512).Value = "C.PostID";
                    cmd.Parameters.Add("@WhereClause", SqlDbType.NVarChar, 4000).Value = whereClause.ToString();
                    cmd.Parameters.Add("@SortField", SqlDbType.VarChar, 256).Value = "C.PostID";
                    cmd.Parameters.Add("@SortFieldIsDesc", SqlDbType.Bit).Value = true;
                    cmd.Parameters.Add("@ReturnRecordCount", SqlDbType.Bit).Value = true;
                    cmd.Parameters.Add("@MaxRecords", SqlDbType.Int).Value = maxRecords;
                    cmd.Parameters.Add("@TotalRecords", SqlDbType.Int).Direction = ParameterDirection.Output;
                    cmd.Parameters.Add("@ReverseOrder", SqlDbType.Bit).Direction = ParameterDirection.Output;

                    List<int> iDs = new List<int>();

                    connection.Open();
                    using (SqlDataReader reader = cmd.ExecuteReader(CommandBehavior.CloseConnection))
                    {
                        while (reader.Read())
                        {
                            iDs.Add(Convert.ToInt32(reader["PostID"]));
                        }
                        reader.Close();
                    }
                    int totalRecords = Convert.ToInt32(cmd.Parameters["@TotalRecords"].Value);
                    bool isReverseOrder = Convert.ToBoolean(cmd.Parameters["@ReverseOrder"].Value);
                    connection.Close();
                    if (isReverseOrder)
                        iDs.Reverse();
                    BlockPagingID blockPagingID = new BlockPagingID(iDs, totalRecords);
                    return blockPagingID;
                }
            }
        }

        /// <summary>
        /// Lists one page of comment IDs for administration, optionally narrowed by the commenting
        /// user, auditing status and a body substring. It uses the writable connection and includes
        /// the total count.
        /// </summary>
        public override BlockPagingID GetBlogCommentIDsForAdmin(int maxRecords, int pageSize, int pageIndex, AuditingStatusesForDisplay? auditingStatusForDisplay, int userID, string bodyKeywords)
        {
            // Like the thread admin listing, this read goes to the writable side.
            using (SqlConnection connection = GetWritableConnection())
            {
                using (SqlCommand cmd = new SqlCommand(databaseOwner + ".pribenix_Common_GetPagingRecords", connection))
                {
                    cmd.CommandType = System.Data.CommandType.StoredProcedure;
                    System.Text.StringBuilder fromClause = new System.Text.StringBuilder();
                    fromClause.AppendFormat(@"{0}.pribenix_BlogComments C with (nolock)",
                                          databaseOwner);

                    System.Text.StringBuilder whereClause = new System.Text.StringBuilder();
                    // This filter uses UserID, the comment's writer, not OwnerUserID as
                    // GetBlogCommentIDs does.
                    if (userID > 0)
                        whereClause.AppendFormat(@" and C.UserID = {0} ", userID);

                    if (auditingStatusForDisplay != null)
                    {
                        switch (auditingStatusForDisplay)
                        {
                            case AuditingStatusesForDisplay.Pending:
                            case AuditingStatusesForDisplay.Checked:
                            case AuditingStatusesForDisplay.DisabledChecked:
                            case AuditingStatusesForDisplay.ReportedChecked:
                                whereClause.AppendFormat(@" and AuditingStatus={0} ", (int)auditingStatusForDisplay);
                                break;
                            case AuditingStatusesForDisplay.DisabledCheckedOrReportedChecked:
                            case AuditingStatusesForDisplay.ReportedCheckedOrReportedDisabledChecked:
                                whereClause.AppendFormat(@" and AuditingStatus > {0} ", (int)auditingStatusForDisplay);
                                break;
                        }
                    }

                    // The keywords are wrapped in % wildcards after their single quotes are
                    // doubled, so they can match anywhere in the body.
                    if (!string.IsNullOrEmpty(bodyKeywords))
                        whereClause.AppendFormat(@" and C.Body like '%{0}%' ", EscapeSqlString(bodyKeywords));

                    if (whereClause.Length > 0)
                        whereClause.Remove(0, 5);

                    cmd.Parameters.Add("@PageIndex", SqlDbType.Int).Value = pageIndex - 1;
                    cmd.Parameters.Add("@PageSize", SqlDbType.Int).Value = pageSize;
                    cmd.Parameters.Add("@FromClause", SqlDbType.VarChar, 1024).Value = fromClause.ToString();
                    cmd.Parameters.Add("@SelectFields", SqlDbType.VarChar, 512).Value = "C.PostID";
                    cmd.Parameters.Add("@WhereClause", SqlDbType.NVarChar, 4000).Value = whereClause.ToString();
                    cmd.Parameters.Add("@SortField", SqlDbType.VarChar, 256).Value = "C.PostID";
                    cmd.Parameters.Add("@SortFieldIsDesc", SqlDbType.Bit).Value = true;
                    cmd.Parameters.Add("@ReturnRecordCount", SqlDbType.Bit).Value = true;
                    cmd.Parameters.Add("@MaxRecords", SqlDbType.Int).Value = maxRecords;
                    cmd.Parameters.Add("@TotalRecords", SqlDbType.Int).Direction = ParameterDirection.Output;
                    cmd.Parameters.Add("@ReverseOrder", SqlDbType.Bit).Direction = ParameterDirection.Output;

                    List<int> iDs = new List<int>();

                    connection.Open();
                    using (SqlDataReader reader = cmd.ExecuteReader(CommandBehavior.CloseConnection))
                    {
                        while (reader.Read())
                        {
                            iDs.Add(Convert.ToInt32(reader["PostID"]));
                        }
                        reader.Close();
                    }
                    int totalRecords = Convert.ToInt32(cmd.Parameters["@TotalRecords"].Value);
                    bool isReverseOrder = Convert.ToBoolean(cmd.Parameters["@ReverseOrder"].Value);
                    connection.Close();
                    if (isReverseOrder)
                        iDs.Reverse();
                    BlockPagingID blockPagingID = new BlockPagingID(iDs, totalRecords);
                    return blockPagingID;
                }
            }
        }

        /// <summary>
        /// Gets identifiers of sub-comments of comment with specified ID.
        /// </summary>
        public override BlockPagingID GetCommentReplayIDsOfComment(AuditingStatusesForDisplay auditingStatusForDisplay, int maxRecords, int commentID)
        {
            // Returns reply IDs under one comment as a single top-N block, oldest ID first, with
            // the total count. The auditing filter is applied only for the listed enum values.
            using (SqlConnection connection = GetReadOnlyConnection())
            {
                using (SqlCommand cmd = new SqlCommand(databaseOwner + ".pribenix_Common_GetPagingRecords", connection))
                {
                    cmd.CommandType = System.Data.CommandType.StoredProcedure;
                    System.Text.StringBuilder fromClause = new System.Text.StringBuilder();
                    fromClause.AppendFormat(@"{0}.pribenix_BlogComments C with (nolock)",
                                            databaseOwner);
                    // Replies are found by ParentID alone. Thread and owner play no part in this
                    // filter.
                    string whereClause = string.Format(@" C.ParentID = {0} ",
                                                        commentID);
                    switch (auditingStatusForDisplay)
                    {
                        case AuditingStatusesForDisplay.Pending:
                        case AuditingStatusesForDisplay.Checked:
                        case AuditingStatusesForDisplay.DisabledChecked:
                        case AuditingStatusesForDisplay.ReportedChecked:
                            whereClause += string.Format(@" and AuditingStatus={0} ", (int)auditingStatusForDisplay);
                            break;
                        case AuditingStatusesForDisplay.DisabledCheckedOrReportedChecked:
                        case AuditingStatusesForDisplay.ReportedCheckedOrReportedDisabledChecked:
                            whereClause += string.Format(@" and AuditingStatus > {0} ", (int)auditingStatusForDisplay);
                            break;
                    }
                    // Page 0 with a page size of maxRecords returns at most maxRecords replies in
                    // a single page.
                    cmd.Parameters.Add("@PageIndex", SqlDbType.Int).Value = 0;
                    cmd.Parameters.Add("@PageSize", SqlDbType.Int).Value = maxRecords;
                    cmd.Parameters.Add("@FromClause", SqlDbType.VarChar, 1024).Value = fromClause.ToString();
                    cmd.Parameters.Add("@SelectFields", SqlDbType.VarChar, 512).Value = "C.PostID";
                    cmd.Parameters.Add("@WhereClause", SqlDbType.NVarChar, 4000).Value = whereClause;
                    cmd.Parameters.Add("@SortField", SqlDbType.VarChar, 256).Value = "C.PostID";
                    // Ascending order lists replies in posting order by ID.
                    cmd.Parameters.Add("@SortFieldIsDesc", SqlDbType.Bit).Value = false;
                    cmd.Parameters.Add("@ReturnRecordCount", SqlDbType.Bit).Value = true;
                    cmd.Parameters.Add("@MaxRecords", SqlDbType.Int).Value = maxRecords;
                    cmd.Parameters.Add("@TotalRecords", SqlDbType.Int).Direction = ParameterDirection.Output;
                    cmd.Parameters.Add("@ReverseOrder", SqlDbType.Bit).Direction = ParameterDirection.Output;

                    List<int> iDs = new List<int>();

                    connection.Open();
                    using (SqlDataReader reader = cmd.ExecuteReader(CommandBehavior.CloseConnection))
                    {
                        while (reader.Read())
                        {
                            iDs.Add(Convert.ToInt32(reader["PostID"]));
                        }
                        reader.Close();
                    }
                    int totalRecords = Convert.ToInt32(cmd.Parameters["@TotalRecords"].Value);
                    bool isReverseOrder = Convert.ToBoolean(cmd.Parameters["@ReverseOrder"].Value);
                    connection.Close();
                    if (isReverseOrder)
                        iDs.Reverse();
                    BlockPagingID blockPagingID = new BlockPagingID(iDs, totalRecords);
                    return blockPagingID;
                }
            }
        }


        /// <summary>
        /// Batch update BlogThread's category
        /// </summary>
        public override void UpdateBlogThreadSiteCategories(int fromSiteCategoryID, int toSiteCategoryID)
        {
            // Moves every thread in one site category to another with a single procedure call,
            // unlike UpdateThreadsSiteCategory, which works from a list of thread IDs.
            using (SqlConnection connection = GetWritableConnection())
            {
                SqlCommand cmd = new SqlCommand(databaseOwner + ".pribenix_BlogThread_UpdateSiteCategoryByCategoryID", connection);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("@fromSiteCategoryID", SqlDbType.Int).Value = fromSiteCategoryID;
                cmd.Parameters.Add("@toSiteCategoryID", SqlDbType.Int).Value = toSiteCategoryID;
                connection.Open();
                cmd.ExecuteNonQuery();
                connection.Close();
            }
        }

        #endregion

        #region BlogFootprint members

        /// <summary>
        /// Creates a new footprint.
        /// </summary>
        public override void CreateFootPrint(FootPrint footPrint)
        {
            // Inserts a footprint and writes the generated ID back onto the object. The command is
            // disposed explicitly before the connection closes.
            using (SqlConnection connection = GetWritableConnection())
            {
                SqlCommand cmd = new
                    SqlCommand(databaseOwner + ".pribenix_FootPrint_CreateDelete", connection);

                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("@Action", SqlDbType.Int).Value = (int)DataProviderAction.Create;
                // The footprint ID is only an output here. The caller's value is neither sent nor
                // used.
                cmd.Parameters.Add("@FootprintID", SqlDbType.Int).Direction = ParameterDirection.Output;
                cmd.Parameters.Add("@UserID", SqlDbType.Int).Value = footPrint.UserID;
                cmd.Parameters.Add("@Author", SqlDbType.NVarChar, 64).Value = footPrint.Author;
                cmd.Parameters.Add("@ThreadID", SqlDbType.Int).Value = footPrint.ThreadID;

                connection.Open();
                cmd.ExecuteNonQuery();
                // The output is unboxed directly, outside any catch, so any problem reading it
                // reaches the caller, unlike the create paths for threads and comments.
                footPrint.FootPrintID = (int)cmd.Parameters["@FootprintID"].Value;
                cmd.Dispose();
                connection.Close();
            }
        }

        /// <summary>
        /// Deletes an existing footprint.
        /// </summary>
        public override void DeleteFootPrint(int footPrintID)
        {
            // Uses the same create-delete procedure with the delete action and only the footprint
            // ID. No user or thread values are sent.
            using (SqlConnection connection = GetWritableConnection())
            {
                SqlCommand cmd = new
                    SqlCommand(databaseOwner + ".pribenix_FootPrint_CreateDelete", connection);

                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("@Action", SqlDbType.Int).Value = (int)DataProviderAction.Delete;
                cmd.Parameters.Add("@FootPrintID", SqlDbType.Int).Value = footPrintID;

                connection.Open();
                cmd.ExecuteNonQuery();
                cmd.Dispose();
                connection.Close();
            }
        }

        /// <summary>
        /// Deletes the footPrints of a blogthread
        /// </summary>
        public override void DeleteFootPrints(int threadID)
        {
            // Removes all footprints of one thread through a separate procedure keyed by thread
            // ID.
            using (SqlConnection connection = GetWritableConnection())
            {
                SqlCommand cmd = new
                    SqlCommand(databaseOwner + ".pribenix_FootPrints_DeleteByThreadID", connection);

                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("@ThreadID", SqlDbType.Int).Value = threadID;
                connection.Open();
                cmd.ExecuteNonQuery();
                cmd.Dispose();
                connection.Close();
            }
        }
        /// <summary>
        /// Checks if a user view this thread
        /// </summary>
        public override bool IsExistsFootPrint(int threadID, int userID)
        {
            // Asks the procedure whether a footprint exists for this thread and user. The check
            // reads from the writable connection.
            using (SqlConnection connection = GetWritableConnection())
            {
                SqlCommand cmd = new
                    SqlCommand(databaseOwner + ".pribenix_FootPrint_IsExists", connection);

                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("@ThreadID", SqlDbType.Int).Value = threadID;
                cmd.Parameters.Add("@UserID", SqlDbType.Int).Value = userID;
                connection.Open();
                // ExecuteScalar returns the first column of the first row. A null result, meaning
                // no row, converts to false, while a numeric result converts to true only when it
                // is non-zero.
                bool result = Convert.ToBoolean(cmd.ExecuteScalar());
                cmd.Dispose();
                connection.Close();
                return result;
            }
        }

        /// <summary>
        /// Retrieves an existing footPrint.
        /// </summary>
        public override FootPrint GetFootPrint(int footPrintID)
        {
            // Returns one footprint or null, read through the read-only connection with a
            // single-row reader.
            using (SqlConnection connection = GetReadOnlyConnection())
            {
                SqlCommand cmd = new SqlCommand(databaseOwner + ".pribenix_FootPrint_Get", connection);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("@FootPrintID", SqlDbType.Int).Value = footPrintID;
                FootPrint footPrint = null;
                connection.Open();
                using (SqlDataReader reader = cmd.ExecuteReader(CommandBehavior.SingleRow | CommandBehavior.CloseConnection))
                {
                    if (reader.Read())
                        footPrint = BlogDataProvider.PopulateFootPrintFromIDataReader(reader);
                    reader.Close();
                }
                cmd.Dispose();
                connection.Close();
                return footPrint;
            }
        }

        /// <summary>
        /// Retrieves the footPrints of a blogthread
        /// </summary>
        public override List<FootPrint> GetFootPrints(int threadID)
        {
            // Returns every footprint of a thread in the order the procedure yields them. The list
            // is empty, never null, when there are none.
            using (SqlConnection connection = GetReadOnlyConnection())
            {
                SqlCommand cmd = new SqlCommand(databaseOwner + ".pribenix_FootPrints_GetByThreadID", connection);
                cmd.CommandType = CommandType.StoredProcedure;
                // The ID is assigned as a string to an Int parameter, and SqlClient converts it
                // when the command runs.
                cmd.Parameters.Add("@ThreadID", SqlDbType.Int).Value = threadID.ToString();
                List<FootPrint> footPrints = new List<FootPrint>();
                connection.Open();
                using (SqlDataReader reader = cmd.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    while (reader.Read())
                    {
                        footPrints.Add(BlogDataProvider.PopulateFootPrintFromIDataReader(reader));
                    }
                    reader.Close();
                }
                connection.Close();
                return footPrints;
            }
        }
        #endregion

        #region BlogThreadType members

        /// <summary>
        /// Creates a new record.
        /// </summary>
        public override void CreateBlogThreadType(BlogThreadType blogThreadType)
        {
            // Inserts a thread type and copies the generated TypeID from the output parameter onto
            // the object.
            using (SqlConnection connection = GetWritableConnection())
            {
                SqlCommand cmd = new
                    SqlCommand(databaseOwner + ".pribenix_BlogThreadType_CreateUpdate", connection);

                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("@Action", SqlDbType.Int).Value = (int)DataProviderAction.Create;
                cmd.Parameters.Add("@TypeID", SqlDbType.Int).Direction = ParameterDirection.Output;
                cmd.Parameters.Add("@TypeName", SqlDbType.NVarChar, 64).Value = blogThreadType.TypeName;

                connection.Open();
                cmd.ExecuteNonQuery();
                // A direct unbox, so a missing output surfaces as an exception to the caller.
                blogThreadType.TypeID = (int)cmd.Parameters["@TypeID"].Value;
                cmd.Dispose();
                connection.Close();
            }
        }

        /// <summary>
        /// Updates an existing record.
        /// </summary>
        public override void UpdateBlogThreadType(BlogThreadType blogThreadType)
        {
            // Updates a type's name through the same procedure as create, with the update action
            // and the existing TypeID as input.
            using (SqlConnection connection = GetWritableConnection())
            {
                SqlCommand cmd = new
                    SqlCommand(databaseOwner + ".pribenix_BlogThreadType_CreateUpdate", connection);

                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("@Action", SqlDbType.Int).Value = (int)DataProviderAction.Update;
                cmd.Parameters.Add("@TypeID", SqlDbType.Int).Value = blogThreadType.TypeID;
                cmd.Parameters.Add("@TypeName", SqlDbType.NVarChar, 64).Value = blogThreadType.TypeName;

                connection.Open();
                cmd.ExecuteNonQuery();
                cmd.Dispose();
                connection.Close();
            }
        }

        /// <summary>
        ///  Deletes an existing record.
        /// </summary>
        public override void DeleteBlogThreadType(int blogThreadTypeID)
        {
            // Deletes a type by ID through its own procedure. What happens to threads that still
            // use the type depends on that procedure.
            using (SqlConnection connection = GetWritableConnection())
            {
                SqlCommand cmd = new
                    SqlCommand(databaseOwner + ".pribenix_BlogThreadType_Delete", connection);

                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("@TypeID", SqlDbType.Int).Value = blogThreadTypeID;

                connection.Open();
                cmd.ExecuteNonQuery();
                cmd.Dispose();
                connection.Close();
            }
        }

        /// <summary>
        /// Retrieves an existing record.
        /// </summary>
        public override BlogThreadType GetBlogThreadType(int blogThreadTypeID)
        {
            // Returns one thread type, or null when no row matches.
            using (SqlConnection connection = GetReadOnlyConnection())
            {
                SqlCommand cmd = new SqlCommand(databaseOwner + ".pribenix_BlogThreadType_Get", connection);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("@TypeID", SqlDbType.Int).Value = blogThreadTypeID;
                BlogThreadType blogThreadType = null;
                connection.Open();
                using (SqlDataReader reader = cmd.ExecuteReader(CommandBehavior.SingleRow | CommandBehavior.CloseConnection))
                {
                    if (reader.Read())
                        blogThreadType = BlogDataProvider.PopulateBlogThreadTypeFromIDataReader(reader);
                    reader.Close();
                }
                cmd.Dispose();
                connection.Close();
                return blogThreadType;
            }
        }

        /// <summary>
        /// Retrieves all records.
        /// </summary>
        public override List<BlogThreadType> GetAllBlogThreadType()
        {
            // Loads every type row through one procedure call into a new list, which is empty when
            // there are no rows.
            using (SqlConnection connection = GetReadOnlyConnection())
            {
                SqlCommand cmd = new SqlCommand(databaseOwner + ".pribenix_BlogThreadTypes_Get", connection);
                cmd.CommandType = CommandType.StoredProcedure;
                List<BlogThreadType> blogThreadTypes = new List<BlogThreadType>();
                connection.Open();
                using (SqlDataReader reader = cmd.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    while (reader.Read())
                    {
                        blogThreadTypes.Add(BlogDataProvider.PopulateBlogThreadTypeFromIDataReader(reader));
                    }
                    reader.Close();
                }
                cmd.Dispose();
                connection.Close();
                return blogThreadTypes;
            }
        }
        #endregion

        #region Personal Blog member
        /// <summary>
        ///  Creates a new Personal Blog or updates an existing Personal Blog.
        /// </summary>
        public override BlogSection CreateUpdateBlogSection(BlogSection blogSection, DataProviderAction action)
        {
            // Creates or updates a personal blog section with one procedure, keyed by OwnerUserID
            // rather than a generated ID. So nothing is read back, apart from a local creation
            // time on create.
            using (SqlConnection connection = GetWritableConnection())
            {
                SqlCommand cmd = new SqlCommand(databaseOwner + ".pribenix_BlogSection_CreateUpdateDelete", connection);
                cmd.CommandType = CommandType.StoredProcedure;
                // The same procedure also handles deletion, as DeleteBlogSection shows, so the
                // action integer decides what happens.
                cmd.Parameters.Add("@Action", SqlDbType.Int).Value = (int)action;
                cmd.Parameters.Add("@OwnerUserID", SqlDbType.Int).Value = blogSection.OwnerUserID;
                cmd.Parameters.Add("@SectionName", SqlDbType.NVarChar, 512).Value = blogSection.SectionName;
                cmd.Parameters.Add("@Description", SqlDbType.NVarChar, 2000).Value = blogSection.Description;
                cmd.Parameters.Add("@IsActive", SqlDbType.Bit).Value = blogSection.IsActive;
                cmd.Parameters.Add("@EnableSearch", SqlDbType.Bit).Value = blogSection.EnableSearch;
                SerializerData serializerData = blogSection.GetSerializerData();
                cmd.Parameters.Add("@PropertyNames", SqlDbType.NText).Value = serializerData.Keys;
                cmd.Parameters.Add("@PropertyValues", SqlDbType.NText).Value = serializerData.Values;

                connection.Open();
                cmd.ExecuteNonQuery();
                connection.Close();

                // DateCreated comes from the local clock, not from the database, and is set only
                // for creates.
                if (action == DataProviderAction.Create)
                    blogSection.DateCreated = DateTime.Now;

                return blogSection;
            }
        }

        /// <summary>
        /// Deletes an existing Personal Blog
        /// </summary>
        public override void DeleteBlogSection(int userID)
        {
            // Deletes a section by its owner's user ID. Only the action and owner are sent, so the
            // procedure must accept the other parameters as omitted.
            using (SqlConnection connection = GetWritableConnection())
            {
                SqlCommand cmd = new SqlCommand(databaseOwner + ".pribenix_BlogSection_CreateUpdateDelete", connection);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("@Action", SqlDbType.Int).Value = (int)DataProviderAction.Delete;
                cmd.Parameters.Add("@OwnerUserID", SqlDbType.Int).Value = userID;
                connection.Open();
                cmd.ExecuteNonQuery();
                connection.Close();
            }
        }

        /// <summary>
        /// Retrieves an existing Personal Blog
        /// </summary>
        public override BlogSection GetBlogSection(int ownerUserID)
        {
            // Returns the section for one owner, or null when the owner has none.
            using (SqlConnection connection = GetReadOnlyConnection())
            {
                SqlCommand cmd = new SqlCommand(databaseOwner + ".pribenix_BlogSection_Get", connection);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("@OwnerUserID", SqlDbType.Int).Value = ownerUserID;
                BlogSection blogSection = null;

                connection.Open();
                using (SqlDataReader reader = cmd.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    if (reader.Read())
                        blogSection = BlogDataProvider.PopulateBlogSectionFromIDataReader(reader);

                    reader.Close();
                }
                connection.Close();
                return blogSection;
            }
        }

        /// <summary>
        /// Retrieves identifiers of Personal Blogs.
        /// </summary>
        public override BlockPagingID GetBlogSectionIDsSortBy(BlogSectionSortBy sortBy, int maxRecords, BlogActiveStatus? blogActiveStatus, bool onlyShowHasContent)
        {
            // Returns up to maxRecords owner IDs of blog sections sorted by a chosen statistic.
            // Active status and a has-content condition are optional, and no total is returned.
            using (SqlConnection connection = GetReadOnlyConnection())
            {
                using (SqlCommand cmd = new SqlCommand(databaseOwner + ".pribenix_common_GetPagingRecordsWithNotIn", connection))
                {
                    cmd.CommandType = System.Data.CommandType.StoredProcedure;
                    // A plain string is enough here because the FROM text never gets a join.
                    string fromClause = string.Format(@"{0}.pribenix_BlogSections S", databaseOwner);
                    System.Text.StringBuilder whereClause = new System.Text.StringBuilder();
                    // A null status adds no active condition. Otherwise the enum's integer value
                    // is compared with IsActive.
                    if (blogActiveStatus != null)
                    {
                        whereClause.AppendFormat(@" S.IsActive = {0} ",
                                        (int)blogActiveStatus);
                    }
                    // This WHERE text has no leading " and " to trim. Instead, the joiner is added
                    // only when an earlier condition exists. With both filters set, the text is "
                    // S.IsActive = n  and S.ThreadCount > 0 ".
                    if (onlyShowHasContent)
                    {
                        // Without this check, a has-content filter on its own would begin with
                        // "and" and produce invalid SQL.
                        if (whereClause.Length > 0)
                            whereClause.Append(@" and");
                        whereClause.Append(@" S.ThreadCount > 0 ");
                    }

                    string orderField = "";
                    switch (sortBy)
                    {
                        case BlogSectionSortBy.Points:
                            orderField = "S.Points desc";
                            break;
                        case BlogSectionSortBy.ThreadCount:
                            orderField = "S.ThreadCount desc";
                            break;
                        case BlogSectionSortBy.CommentCount:
                            orderField = "S.CommentCount desc";
                            break;
                        case BlogSectionSortBy.StageHitTimes:
                            orderField = "S.StageHitTimes desc";
                            break;
                        case BlogSectionSortBy.HitTimes:
                            orderField = "S.HitTimes desc";
                            break;
                        // CreateDate and any unlisted sort value both order by owner ID,
                        // descending.
                        case BlogSectionSortBy.CreateDate:
                        default:
                            orderField = "S.OwnerUserID desc";
                            break;
                    }
                    // Page 0 with a page size of maxRecords makes this a single top-N request
                    // through the NotIn procedure.
                    cmd.Parameters.Add("@PageIndex", SqlDbType.Int).Value = 0;
                    cmd.Parameters.Add("@PageSize", SqlDbType.Int).Value = maxRecords;
                    cmd.Parameters.Add("@FromClause", SqlDbType.VarChar, 1024).Value = fromClause;
                    cmd.Parameters.Add("@SelectFields", SqlDbType.VarChar, 512).Value = "S.OwnerUserID";
                    cmd.Parameters.Add("@WhereClause", SqlDbType.NVarChar, 4000).Value = whereClause.ToString();
                    cmd.Parameters.Add("@OrderByClause", SqlDbType.VarChar, 256).Value = orderField;
                    cmd.Parameters.Add("@UniqueField", SqlDbType.VarChar, 512).Value = "S.OwnerUserID";
                    cmd.Parameters.Add("@ReturnRecordCount", SqlDbType.Bit).Value = false;
                    cmd.Parameters.Add("@MaxRecords", SqlDbType.Int).Value = maxRecords;
                    cmd.Parameters.Add("@TotalRecords", SqlDbType.Int).Direction = ParameterDirection.Output;
                    List<int> personalSpaceOwnerIDs = new List<int>();

                    connection.Open();
                    using (SqlDataReader reader = cmd.ExecuteReader(CommandBehavior.CloseConnection))
                    {
                        while (reader.Read())
                        {
                            // The alias-qualified select field comes back as the plain column name
                            // OwnerUserID.
                            personalSpaceOwnerIDs.Add(Convert.ToInt32(reader["OwnerUserID"]));
                        }
                        reader.Close();
                    }
                    connection.Close();

                    BlockPagingID blockPagingID = new BlockPagingID(personalSpaceOwnerIDs);
                    return blockPagingID;
                }
            }
        }

        /// <summary>
        /// Retrieves identifiers of Personal Blogs.
        /// </summary>
        public override BlockPagingID GetBlogSectionIDsOfFriends(int userID)
        {
            // Returns the owner IDs of the given user's friends' blog sections, chosen entirely by
            // the named procedure, with no paging and no total.
            using (SqlConnection connection = GetReadOnlyConnection())
            {
                SqlCommand cmd = new SqlCommand(databaseOwner + ".pribenix_BlogSections_GetSectionIDOfFriends", connection);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("@UserID", SqlDbType.Int).Value = userID;

                List<int> iDs = new List<int>();

                connection.Open();
                // This reader is opened without CloseConnection. The connection is closed
                // explicitly after the using block, and again by disposal.
                using (SqlDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        iDs.Add(Convert.ToInt32(reader["OwnerUserID"]));
                    }
                }
                // Closing after the reader has been disposed keeps the order correct, because the
                // connection must not close while the reader is still open.
                connection.Close();
                BlockPagingID blockPagingID = new BlockPagingID(iDs);
                return blockPagingID;
            }
        }

        /// <summary>
        /// Gets the number of records grouped by month.
        /// </summary>
        public override List<ArchiveDataItem> GetStatByMonths(int ownerUserID)
        {
            // Builds one archive entry per row, each dated the first day of the row's year and
            // month and carrying the row's count. No year or month parameters are sent.
            using (SqlConnection connection = GetReadOnlyConnection())
            {
                using (SqlCommand cmd = new SqlCommand(databaseOwner + ".pribenix_BlogThreads_StatByMonth", connection))
                {
                    cmd.CommandType = CommandType.StoredProcedure;

                    cmd.Parameters.Add("@OwnerUserID", SqlDbType.Int, 4).Value = ownerUserID;
                    connection.Open();

                    // SingleResult means only the first result set is read. Closing the reader
                    // also closes the connection.
                    using (SqlDataReader sdr = cmd.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.CloseConnection))
                    {
                        List<ArchiveDataItem> list = new List<ArchiveDataItem>();

                        ArchiveDataItem item = null;
                        while (sdr.Read())
                        {
                            item = new ArchiveDataItem();
                            //year, month, count
                            item.Date = new DateTime((int)sdr["Year"], (int)sdr["Month"], 1);
                            // The columns are unboxed with direct int casts, so Year, Month and
                            // Count must come back as int columns. A NULL in any of them throws.
                            item.Count = (int)sdr["Count"];

                            list.Add(item);
                        }

                        sdr.Close();
                        connection.Close();
                        cmd.Dispose();
                        return list;
                    }
                }
            }

        }

        /// <summary>
        /// Gets the number of records, which are published in one month, grouped by day.
        /// </summary>
        public override Dictionary<int, ArchiveDataItem> GetStatByMonth(int ownerUserID, DateTime month)
        {
            // Calls the same statistics procedure as GetStatByMonths, this time with a year and
            // month, and builds a map from day of month to its archive entry.
            using (SqlConnection connection = GetReadOnlyConnection())
            {
                using (SqlCommand cmd = new SqlCommand(databaseOwner + ".pribenix_BlogThreads_StatByMonth", connection))
                {
                    cmd.CommandType = CommandType.StoredProcedure;

                    cmd.Parameters.Add("@OwnerUserID", SqlDbType.Int).Value = ownerUserID;
                    // Only the Year and Month of the argument are sent. Its day and time are
                    // ignored.
                    cmd.Parameters.Add("@Year", SqlDbType.Int).Value = month.Year;
                    cmd.Parameters.Add("@Month", SqlDbType.Int).Value = month.Month;

                    connection.Open();

                    using (SqlDataReader sdr = cmd.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.CloseConnection))
                    {
                        Dictionary<int, ArchiveDataItem> dc = new Dictionary<int, ArchiveDataItem>();

                        ArchiveDataItem item = null;
                        while (sdr.Read())
                        {
                            item = new ArchiveDataItem();
                            // year, month, day, count
                            item.Date = new DateTime((int)sdr["Year"], (int)sdr["Month"], (int)sdr["Day"]);
                            item.Count = (int)sdr["Count"];

                            // Each entry is keyed by its day number, from 1 to 31. Dictionary.Add
                            // throws if the procedure returns two rows for the same day.
                            dc.Add(item.Date.Day, item);
                        }

                        sdr.Close();

                        connection.Close();
                        cmd.Dispose();

                        return dc;
                    }
                }
            }
        }
        #endregion

        #region BlogRating members
        /// <summary>
        /// User rates a blog
        /// </summary>
        public override void Rate(Rating rating)
        {
            // Records one rating by passing author, item, rate value and user to the rating
            // procedure. Any limit on repeat ratings is left to the procedure.
            using (SqlConnection connection = GetWritableConnection())
            {
                SqlCommand cmd = new SqlCommand(databaseOwner + ".pribenix_BlogRating_Rate", connection);

                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("@Author", SqlDbType.NVarChar, 64).Value = rating.Author;
                // The rating's ItemID is bound as @ThreadID, so ratings handled here are always
                // treated as ratings of threads.
                cmd.Parameters.Add("@ThreadID", SqlDbType.Int).Value = rating.ItemID;
                cmd.Parameters.Add("@Rate", SqlDbType.Int).Value = rating.Rate;
                cmd.Parameters.Add("@UserID", SqlDbType.Int).Value = rating.UserID;

                connection.Open();
                cmd.ExecuteNonQuery();
                cmd.Dispose();
                connection.Close();
            }
        }
        /// <summary>
        /// Gets a number of ratings about a blog
        /// </summary>
        public override List<Rating> GetRatings(int itemID, int topNumber)
        {
            // Runs a text query instead of a procedure. It returns at most topNumber rating rows
            // for one thread, each filled in by PopulateRatingFromIDataReader.
            using (SqlConnection connection = GetReadOnlyConnection())
            {
                // No CommandType is set, so the default Text type applies and the command runs as
                // plain SQL.
                SqlCommand cmd = new SqlCommand();
                cmd.Connection = connection;

                // The query has no ORDER BY, so which rows fill the top count is not fixed by this
                // code. topNumber and itemID are integers formatted into the text. A topNumber of
                // 0 returns no rows.
                cmd.CommandText = string.Format(@"select top {0} * from {1}.pribenix_BlogRatings with (nolock) where ThreadID = {2} ",
                    topNumber, databaseOwner, itemID);

                List<Rating> ratings = new List<Rating>();

                connection.Open();
                using (SqlDataReader reader = cmd.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    while (reader.Read())
                    {
                        ratings.Add(BlogDataProvider.PopulateRatingFromIDataReader(reader));
                    }
                    reader.Close();
                }
                cmd.Dispose();
                connection.Close();
                return ratings;
            }

        }
        #endregion

        #region methods for Queue

        /// <summary>
        /// 更新Section的浏览次数
        /// </summary>
        public override void SaveBlogSectionCounterQueue(Dictionary<int, int> countObjects)
        {
            // Adds web view counts for blog sections, with one procedure call for each pair of
            // section ID and count over a single connection.
            using (SqlConnection connection = GetWritableConnection())
            {
                SqlCommand cmd = new SqlCommand(databaseOwner + ".pribenix_BlogSectionView_Add", connection);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("@ItemID", SqlDbType.Int);
                cmd.Parameters.Add("@WebViewCount", SqlDbType.Int);
                connection.Open();
                // Dictionary order is not defined, so the sections are updated in no particular
                // order. An empty dictionary makes no calls.
                foreach (KeyValuePair<int, int> pair in countObjects)
                {
                    cmd.Parameters["@ItemID"].Value = pair.Key;
                    cmd.Parameters["@WebViewCount"].Value = pair.Value;
                    cmd.ExecuteNonQuery();
                }
                connection.Close();
            }
        }
        /// <summary>
        /// 更新日志统计数据
        /// </summary>
        public override void ExecBlogSectionResetStatistics(List<int> list)
        {
            // Runs the statistics reset procedure once for each owner ID in the list.
            using (SqlConnection connection = GetWritableConnection())
            {
                SqlCommand cmd = new SqlCommand(databaseOwner + ".pribenix_BlogSection_ResetStatistics", connection);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("@OwnerUserID", SqlDbType.Int);
                connection.Open();

                // Each owner is handled by a separate call, so an exception stops the loop and
                // leaves earlier owners already reset.
                foreach (int ownerUserID in list)
                {
                    cmd.Parameters["@OwnerUserID"].Value = ownerUserID;
                    cmd.ExecuteNonQuery();
                }
                connection.Close();
            }
        }

        /// <summary>
        /// 更新日志浏览次数
        /// </summary>
        public override void SaveBlogThreadCounterQueue(Dictionary<int, int> rssViewCounts, Dictionary<int, int> webViewCounts)
        {
            // Sends thread view counts with one procedure call per dictionary entry: first the RSS
            // counts, then the web counts, all reusing one command.
            using (SqlConnection connection = GetWritableConnection())
            {
                SqlCommand cmd = new SqlCommand(databaseOwner + ".pribenix_BlogThreadView_Add", connection);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("@ItemID", SqlDbType.Int);
                cmd.Parameters.Add("@RssViewCount", SqlDbType.Int);
                cmd.Parameters.Add("@WebViewCount", SqlDbType.Int);
                connection.Open();

                // In this first loop, only @ItemID and @RssViewCount are assigned for each pair,
                // and @WebViewCount is left without a value.
                foreach (KeyValuePair<int, int> pair in rssViewCounts)
                {
                    cmd.Parameters["@ItemID"].Value = pair.Key;
                    cmd.Parameters["@RssViewCount"].Value = pair.Value;
                    cmd.ExecuteNonQuery();
                }

                // Reset before the web loop so the last RSS count is not sent again with every web
                // entry. With RSS {7:3} and web {7:10, 9:2}, the calls are (7, RSS 3), then (7,
                // RSS 0, web 10) and (9, RSS 0, web 2).
                cmd.Parameters["@RssViewCount"].Value = 0;
                // An item present in both dictionaries gets two calls, one for each kind of view.
                foreach (KeyValuePair<int, int> pair in webViewCounts)
                {
                    cmd.Parameters["@ItemID"].Value = pair.Key;
                    cmd.Parameters["@WebViewCount"].Value = pair.Value;
                    cmd.ExecuteNonQuery();
                }
                connection.Close();
            }
        }
        #endregion

        #region other methods

        /// <summary>
        /// 删除用户并且重定向内容
        /// </summary>
        /// <param name="userID">用户ID</param>
        /// <param name="reassignUserName">将内容重定向到该用户名下</param>
        public override void DeleteUserAndReassignContent(int userID, string reassignUserName)
        {
            // Sends the user ID and the name of the user who should receive that user's content to
            // a single procedure, which handles both the deletion and the reassignment.
            using (SqlConnection connection = GetWritableConnection())
            {
                SqlCommand cmd = new SqlCommand(databaseOwner + ".pribenix_Blog_DeleteUserAndReassignContent", connection);

                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("@UserID", SqlDbType.Int).Value = userID;
                cmd.Parameters.Add("@ReassignUserName", SqlDbType.NVarChar, 64).Value = reassignUserName;
                connection.Open();
                cmd.ExecuteNonQuery();
                connection.Close();
            }
        }

        /// <summary>
        /// 执行统计
        /// </summary>
        public override void ExecuteStatistics()
        {
            // Runs the blog statistics procedure with no parameters and no result, through the
            // writable connection.
            using (SqlConnection connection = GetWritableConnection())
            {
                SqlCommand cmd = new SqlCommand(databaseOwner + ".pribenix_Task_Blog_Statistics", connection);
                cmd.CommandType = CommandType.StoredProcedure;

                connection.Open();
                cmd.ExecuteNonQuery();
                connection.Close();
            }
        }

        /// <summary>
        /// 返回有待处理项的数量
        /// </summary>
        public override Dictionary<BlogManageableCounts, int> GetManageableCounts()
        {
            // Fetches three pending-work counts through output parameters and returns them keyed
            // by BlogManageableCounts.
            using (SqlConnection connection = GetReadOnlyConnection())
            {
                SqlCommand cmd = new SqlCommand(databaseOwner + ".pribenix_BlogManageableCounts_Get", connection);
                cmd.CommandType = CommandType.StoredProcedure;
                // All three values are output-only. The procedure returns them as parameters, not
                // as rows, so ExecuteNonQuery is enough.
                cmd.Parameters.Add("@PendingThreadCount", System.Data.SqlDbType.Int).Direction = ParameterDirection.Output;
                cmd.Parameters.Add("@AgainThreadCount", System.Data.SqlDbType.Int).Direction = ParameterDirection.Output;
                cmd.Parameters.Add("@PendingCommentCount", System.Data.SqlDbType.Int).Direction = ParameterDirection.Output;

                Dictionary<BlogManageableCounts, int> counts = new Dictionary<BlogManageableCounts, int>();

                connection.Open();
                // The outputs are read after the connection is closed. The values stay on the
                // parameter objects.
                cmd.ExecuteNonQuery();
                connection.Close();
                // All three keys are filled on every successful call. Convert.ToInt32 throws if
                // the procedure leaves any of the outputs as NULL.
                counts[BlogManageableCounts.PendingThreadCount] = Convert.ToInt32(cmd.Parameters["@PendingThreadCount"].Value);
                counts[BlogManageableCounts.AgainThreadCount] = Convert.ToInt32(cmd.Parameters["@AgainThreadCount"].Value);
                counts[BlogManageableCounts.PendingCommentCount] = Convert.ToInt32(cmd.Parameters["@PendingCommentCount"].Value);
                return counts;
            }
        }
        #endregion
    }

}

/*
 * Implements club guestbook storage on SQL Server by calling stored procedures whose names are
 * prefixed with the configured database owner. Each method opens its own connection from
 * GetSqlConnection, binds parameters, executes and closes it. Writes share the CreateUpdateDelete
 * procedures, told apart by the integer value of DataProviderAction, while reads map rows with the
 * populate helpers from GuestbookDataProvider. GetGuestbook creates a guestbook on the first read
 * of an unknown ID, and GetGuestbookPosts builds count and page SQL text that a stored procedure
 * runs to return one page plus an optional total.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Text;
using System.Data;
using DalroNia.Common;
using DalroNia.Configuration;
using DalroNia.Application;
using DalroNia.ApplicationSupport;
using DalroNia.Club;
using DalroNia.Utils;

namespace DalroNia.Club
{
    /// <summary>
    /// Represents the way to access storage by sql server
    /// </summary>
    public class SqlClubGuestbookDataProvider : ClubGuestbookDataProvider
    {
        /// <summary>
        /// construct the SqlClubGuestbookDataProvider
        /// </summary>
        public SqlClubGuestbookDataProvider(string databaseOwner, string connectionString)
        {
            this.connectionString = connectionString;
            this.databaseOwner = databaseOwner;
        }

        /// <summary>
        /// The sole constructor always overwrites this, so "dbo" is used only if the caller passes
        /// it; every procedure name is this value, a dot and the procedure, e.g.
        /// dbo.pribenix_ClubGuestbook_Get.
        /// </summary>
        private string databaseOwner = "dbo";
        private string connectionString = null;

        /// <summary>
        /// Get the connection object 
        /// </summary>
        /// <returns></returns>
        private SqlConnection GetSqlConnection()
        {
            // The SqlConnection constructor only parses the connection string, so a malformed
            // string fails here and is rethrown as PRIBENIXException with DataIsInvalid, dropping
            // the inner exception; an unreachable server fails later, at Open.
            try
            {
                return new SqlConnection(ConnectionString);
            }
            catch
            {
                throw new PRIBENIXException(ExceptionType.DataIsInvalid, "SQL Connection String is invalid.");
            }
        }


        /// <summary>
        /// Gets or sets the connection string.
        /// </summary>
        /// <value>The connection string.</value>
        public string ConnectionString
        {
            get { return connectionString; }
            set { connectionString = value; }
        }

        /// <summary>
        /// Create or update a guestbook in backend sql server db
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="action"></param>
        public override void CreateUpdateGuestbook(Guestbook entity, DataProviderAction action)
        {
            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand cmd = new SqlCommand(databaseOwner + ".pribenix_ClubGuestbook_CreateUpdateDelete", conn);
                cmd.CommandType = System.Data.CommandType.StoredProcedure;

                cmd.Parameters.Add("@GuestbookID", System.Data.SqlDbType.Int).Value = entity.GuestbookID;
                // The stored procedure picks create, update or delete from this integer, so the
                // numeric values of DataProviderAction must match what it expects.
                cmd.Parameters.Add("@Action", System.Data.SqlDbType.Int).Value = (int)action;
                cmd.Parameters.Add("@IsActive", SqlDbType.Bit).Value = entity.IsActive;
                cmd.Parameters.Add("@MostRecentPostDate", System.Data.SqlDbType.DateTime).Value =ValueHelper.GetSafeSqlDateTime(entity.MostRecentPostDate);
                cmd.Parameters.Add("@EnableAnonymousPosting", System.Data.SqlDbType.Bit).Value = entity.EnableAnonymousPosting;
                cmd.Parameters.Add("@PostCount", System.Data.SqlDbType.Int).Value = entity.PostCount;

                // Extended properties travel as the name and value strings of the entity's
                // SerializerData, bound as two NText parameters.
                SerializerData serializerData = entity.GetSerializerData();
                cmd.Parameters.Add("@PropertyNames", System.Data.SqlDbType.NText).Value = serializerData.Keys;
                cmd.Parameters.Add("@PropertyValues", System.Data.SqlDbType.NText).Value = serializerData.Values;

                conn.Open();
                cmd.ExecuteNonQuery();
                conn.Close();
            }
        }

        /// <summary>
        /// Get guestbook entity by guestbookID
        /// </summary>
        public override Guestbook GetGuestbook(int guestbookID)
        {
            
            using (SqlConnection conn = GetSqlConnection())
            {
                System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand(databaseOwner + ".pribenix_ClubGuestbook_Get", conn);
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                cmd.Parameters.Add("@GuestbookID", System.Data.SqlDbType.Int).Value = guestbookID;
                DalroNia.Application.Guestbook entity = null;

                conn.Open();
                // SingleRow limits the reader to one row, and CloseConnection closes the
                // connection when the reader closes; the explicit Close after it then does
                // nothing, since closing a closed SqlConnection is allowed.
                using (SqlDataReader reader = cmd.ExecuteReader(System.Data.CommandBehavior.SingleRow | System.Data.CommandBehavior.CloseConnection))
                {
                    if (reader.Read())
                    {
                        entity = GuestbookDataProvider.PopulateGuestbookFromIDataReader(reader);
                    }
                    reader.Close();
                }
                conn.Close();

                //if it is not found in database, a new setting will be created
                if (entity == null)
                {
                    // A guestbook ID with no row is created on the spot with default values and
                    // saved through CreateUpdateGuestbook on a second connection, so the first
                    // read of any ID writes a row and later reads find it.
                    entity = new Guestbook();
                    entity.GuestbookID = guestbookID;
                    CreateUpdateGuestbook(entity, DataProviderAction.Create);
                }
                return entity;
            }
        }

        /// <summary>
        /// Create guestbook in backend sql server db (override Edit mode)
        /// </summary>
        /// <param name="post"></param>
        public override void CreateGuestbookPost(GuestbookPost post)
        {
            using (SqlConnection conn = GetSqlConnection())
            {
                System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand(databaseOwner + ".pribenix_ClubGuestbookPost_CreateUpdateDelete", conn);
                cmd.CommandType = System.Data.CommandType.StoredProcedure;

                cmd.Parameters.Add("@Action", System.Data.SqlDbType.Int).Value = (int)DataProviderAction.Create;
                // The procedure fills this output parameter with the new post's ID, which is read
                // back into post.PostID after ExecuteNonQuery; a DBNull there makes
                // Convert.ToInt32 throw.
                cmd.Parameters.Add("@PostID", SqlDbType.Int).Direction = System.Data.ParameterDirection.Output;
                cmd.Parameters.Add("@ParentID", System.Data.SqlDbType.Int).Value = post.ParentID;
                cmd.Parameters.Add("@Depth", System.Data.SqlDbType.Int).Value = post.Depth;
                // The fixed sizes on ParentIDList, Author, Subject and UserHostAddress cap what is
                // sent: longer strings are truncated by the parameter to 512, 256, 512 and 64
                // characters.
                cmd.Parameters.Add("@ParentIDList", System.Data.SqlDbType.VarChar, 512).Value = post.ParentIDList;
                cmd.Parameters.Add("@GuestbookID", System.Data.SqlDbType.Int).Value = post.GuestbookID;
                cmd.Parameters.Add("@UserID", System.Data.SqlDbType.Int).Value = post.UserID;
                cmd.Parameters.Add("@Author", System.Data.SqlDbType.NVarChar, 256).Value = post.Author;
                cmd.Parameters.Add("@Subject", System.Data.SqlDbType.NVarChar, 512).Value = post.Subject;
                cmd.Parameters.Add("@Body", System.Data.SqlDbType.NText).Value = post.Body;
                cmd.Parameters.Add("@IsApproved", System.Data.SqlDbType.Bit).Value = post.IsApproved;
                cmd.Parameters.Add("@AuditingStatus", System.Data.SqlDbType.Int).Value = (int)post.AuditingStatus;
                cmd.Parameters.Add("@UserHostAddress", System.Data.SqlDbType.NVarChar, 64).Value = post.UserHostAddress;

                SerializerData serializerData = post.GetSerializerData();
                cmd.Parameters.Add("@PropertyNames", System.Data.SqlDbType.NText).Value = serializerData.Keys;
                cmd.Parameters.Add("@PropertyValues", System.Data.SqlDbType.NText).Value = serializerData.Values;

                conn.Open();
                cmd.ExecuteNonQuery();
                post.PostID = Convert.ToInt32(cmd.Parameters["@PostID"].Value);
                conn.Close();
            }
        }

        /// <summary>
        /// Update approval status for a post in backend sql server db
        /// </summary>
        /// <param name="postIDs"></param>
        /// <param name="isApproved"></param>
        public override void UpdatePostApprovalStatus(List<int> postIDs, bool isApproved)
        {
            using (SqlConnection conn = GetSqlConnection())
            {
                System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand(databaseOwner + ".pribenix_ClubGuestbookPost_UpdateApprovalStatus", conn);
                cmd.CommandType = System.Data.CommandType.StoredProcedure;

                // One command serves the whole list: the parameter is declared without a value and
                // set per ID. Each ID runs as a separate ExecuteNonQuery on the same open
                // connection without a transaction, so a failure midway leaves the earlier IDs
                // updated, and an empty list runs nothing.
                cmd.Parameters.Add("@PostID", System.Data.SqlDbType.Int);
                cmd.Parameters.Add("@IsApproved", SqlDbType.Bit).Value = isApproved;

                conn.Open();
                foreach (int postID in postIDs)
                {
                    cmd.Parameters["@PostID"].Value = postID;
                    cmd.ExecuteNonQuery();
                }
                conn.Close();
            }
        }

        /// <summary>
        /// Update Auditing Status for a post in backend sql server db
        /// </summary>
        /// <param name="postIDs"></param>
        /// <param name="auditingStatus"></param>
        public override void UpdatePostAuditingStatus(List<int> postIDs, AuditingStatuses auditingStatus)
        {
            using (SqlConnection conn = GetSqlConnection())
            {
                System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand(databaseOwner + ".pribenix_ClubGuestbookPost_UpdateAuditingStatus", conn);
                cmd.CommandType = System.Data.CommandType.StoredProcedure;

                // This is the same per-ID loop as the approval update; the status is sent as the
                // integer value of AuditingStatuses.
                cmd.Parameters.Add("@PostID", System.Data.SqlDbType.Int);
                cmd.Parameters.Add("@AuditingStatus", System.Data.SqlDbType.Int).Value = (int)auditingStatus;

                conn.Open();
                foreach (int postID in postIDs)
                {
                    cmd.Parameters["@PostID"].Value = postID;
                    cmd.ExecuteNonQuery();
                }
                conn.Close();
            }
        }

        /// <summary>
        /// delete guestbook post in backend sql server db
        /// </summary>
        /// <param name="postID"></param>
        public override void DeleteGuestbookPost(int postID)
        {
            using (SqlConnection conn = GetSqlConnection())
            {
                System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand(databaseOwner + ".pribenix_ClubGuestbookPost_CreateUpdateDelete", conn);
                cmd.CommandType = System.Data.CommandType.StoredProcedure;

                // Deletion reuses the create/update procedure and sends only the action code and
                // the post ID, so no other post fields go to the database.
                cmd.Parameters.Add("@Action", System.Data.SqlDbType.Int).Value = (int)DataProviderAction.Delete;
                cmd.Parameters.Add("@PostID", System.Data.SqlDbType.Int).Value = postID;

                conn.Open();
                cmd.ExecuteNonQuery();
                conn.Close();

            }
        }

        /// <summary>
        /// Delete guestbook in backend sql server db
        /// </summary>
        /// <param name="postIDs"></param>
        public override void DeleteGuestbookPost(List<int> postIDs)
        {
            using (SqlConnection conn = GetSqlConnection())
            {
                System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand(databaseOwner + ".pribenix_ClubGuestbookPost_CreateUpdateDelete", conn);
                cmd.CommandType = System.Data.CommandType.StoredProcedure;

                cmd.Parameters.Add("@Action", System.Data.SqlDbType.Int).Value = (int)DataProviderAction.Delete;
                // This is the batch form of the single delete: the same procedure runs once per ID
                // on one connection, with the same partial-failure and empty-list behaviour as the
                // approval loop.
                cmd.Parameters.Add("@PostID", System.Data.SqlDbType.Int);
                conn.Open();
                foreach (int postID in postIDs)
                {
                    cmd.Parameters["@PostID"].Value = postID;
                    cmd.ExecuteNonQuery();
                }
                conn.Close();

            }
        }


        /// <summary>
        /// batch to delete posts before several days to cleanup, returns the rows affected
        /// </summary>
        public override int BatchDeleteGuestbookPosts(int beforeDays)
        {
            using (SqlConnection conn = GetSqlConnection())
            {
                System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand(databaseOwner + ".pribenix_ClubGuestbookPosts_BatchDelete", conn);
                cmd.CommandType = System.Data.CommandType.StoredProcedure;

                cmd.Parameters.Add("@beforeDays", System.Data.SqlDbType.Int).Value = beforeDays;

                conn.Open();
                // ExecuteScalar returns the first column of the first row the procedure selects.
                // Convert.ToInt32 turns a null result (no row) into 0, while a DBNull value
                // throws.
                int rowsAffected =Convert.ToInt32(cmd.ExecuteScalar());
                conn.Close();

                return rowsAffected;

            }
        }

        /// <summary>
        /// Get a single guestbook post from backend sql server db storage by a post id
        /// </summary>
        /// <param name="postID"></param>
        /// <returns></returns>
        public override GuestbookPost GetGuestbookPost(int postID)
        {
            // This stays null when the procedure returns no row, so callers get null for an
            // unknown post rather than a newly created one, unlike GetGuestbook.
            GuestbookPost discussionPost = null;
            using (SqlConnection conn = GetSqlConnection())
            {
                System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand(databaseOwner + ".pribenix_ClubGuestbookPost_Get", conn);
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                cmd.Parameters.Add("@PostID", System.Data.SqlDbType.Int).Value = postID;

                conn.Open();
                // Unlike GetGuestbook, no SingleRow hint is given, but only the first row is read.
                using (SqlDataReader reader = cmd.ExecuteReader(System.Data.CommandBehavior.CloseConnection))
                {
                    if (reader.Read())
                    {
                        discussionPost = GuestbookDataProvider.PopulateGuestbookPostFromIDataReader(reader);
                    }
                    reader.Close();
                }
                conn.Close();
            }
            
            return discussionPost;
        }

        /// <summary>
        /// Query guestbook posts
        /// </summary>
        /// <returns></returns>
        public override PagingDataSet<GuestbookPost> GetGuestbookPosts(GuestbookPostQuery query)
        {
            using (SqlConnection conn = GetSqlConnection())
            {
                using (SqlCommand cmd = new SqlCommand(databaseOwner + ".pribenix_ClubGuestbookPosts_Get", conn))
                {
                    cmd.CommandType = CommandType.StoredProcedure;

                    bool returnRecordCount = true;
                    // Both statements start with READ UNCOMMITTED, so the page and the count may
                    // include rows from transactions not yet committed, and the two may disagree.
                    StringBuilder sqlCount = new StringBuilder("SET Transaction Isolation Level Read UNCOMMITTED select ");
                    StringBuilder sqlPopulate = new StringBuilder("SET Transaction Isolation Level Read UNCOMMITTED select ");


                    // This sets the Top bound for the page text. With paging off it is PageSize
                    // and no count runs; with MaxRecords above 0 it is MaxRecords; otherwise it is
                    // PageSize times PageIndex, e.g. 20 and 3 give Top 60, every row up to the end
                    // of page 3.
                    if (!query.EnablePaging)
                    {
                        //disable counting, Top n records
                        sqlPopulate.AppendFormat(" Top {0} ", query.PageSize);
                        returnRecordCount = false;
                    }
                    else if (query.MaxRecords > 0)
                    {
                        sqlPopulate.AppendFormat(" Top {0} ", query.MaxRecords);
                    }
                    else
                    {
                        sqlPopulate.AppendFormat(" Top {0} ", query.PageSize * query.PageIndex);
                    }

                    sqlCount.Append(" count(P.PostID) ");
                    // Only PostID is selected here; the full rows mapped below come back from the
                    // stored procedure's result.
                    sqlPopulate.Append(" P.PostID ");

                    StringBuilder sqlFrom = new StringBuilder();
                    sqlFrom.AppendFormat(" from {0}.pribenix_ClubGuestbookPosts P ", databaseOwner);

                    // "1 = 1" lets every filter below begin with " and " whether or not any filter
                    // came before it.
                    StringBuilder sqlWhereClause = new StringBuilder(" WHERE 1 = 1 ");

                    StringBuilder orderBy = new StringBuilder(" ORDER BY ");

                    // A value of 0 or less here, as with AuthorUserID below, means no filter on
                    // that column.
                    if (query.GuestBookID > 0)
                        sqlWhereClause.AppendFormat(" and P.GuestBookID = {0} ", query.GuestBookID);

                    if (query.ApprovalStatus.HasValue)
                    {

                        // Only Approved and Unapproved narrow the result; any other ApprovalStatus
                        // value adds nothing.
                        if (query.ApprovalStatus.Value == ApprovalStatuses.Approved)
                            sqlWhereClause.Append(" and P.IsApproved = 1 ");
                        else if (query.ApprovalStatus.Value == ApprovalStatuses.Unapproved)
                            sqlWhereClause.Append(" and P.IsApproved = 0 ");
                    }

                    if (query.AuditingStatusForDisplay.HasValue)
                    {
                        switch (query.AuditingStatusForDisplay.Value)
                        {
                            // These four statuses match AuditingStatus exactly by their integer
                            // value.
                            case AuditingStatusesForDisplay.Rejected:
                            case AuditingStatusesForDisplay.ForAuditing:
                            case AuditingStatusesForDisplay.FlaggedByUsers:
                            case AuditingStatusesForDisplay.Approved:
                                sqlWhereClause.AppendFormat(" and P.AuditingStatus={0} ", (int)query.AuditingStatusForDisplay.Value);
                                break;
                            // These two select every status whose integer is greater than their
                            // own, so they rely on the ordering of the enum values; a status not
                            // listed adds no filter.
                            case AuditingStatusesForDisplay.ForDisplay:
                            case AuditingStatusesForDisplay.ApprovedAndFlaggedByUsers:
                                sqlWhereClause.AppendFormat(" and P.AuditingStatus > {0} ", (int)query.AuditingStatusForDisplay.Value);
                                break;
                        }
                    }

                    //UserID
                    if (query.AuthorUserID > 0)
                        sqlWhereClause.AppendFormat(" and P.UserID = {0} ", query.AuthorUserID);

                    //Sorting
                    if (query.SortOrder == Common.SortOrder.Descending)
                        orderBy.Append(" P.PostDate desc ");
                    else
                        orderBy.Append(" P.ParentIDList, P.PostDate ");

                    //combine count sql
                    sqlCount.Append(sqlFrom.ToString());
                    // The count shares FROM and WHERE with the page text but has no ORDER BY,
                    // which a count does not need.
                    sqlCount.Append(sqlWhereClause.ToString());

                    //combine populate sql
                    sqlPopulate.Append(sqlFrom.ToString());
                    sqlPopulate.Append(sqlWhereClause.ToString());
                    // Descending sorts the newest posts first; any other order lists posts by
                    // ParentIDList and then by date, keeping replies grouped under their thread.
                    sqlPopulate.Append(orderBy.ToString());

                    cmd.Parameters.Add("@SqlPopulate", System.Data.SqlDbType.NText).Value = sqlPopulate.ToString();
                    // The procedure takes a zero-based index, so page 1 is sent as 0 and page 3 as
                    // 2.
                    cmd.Parameters.Add("@PageIndex", SqlDbType.Int).Value = query.PageIndex - 1;
                    cmd.Parameters.Add("@PageSize", System.Data.SqlDbType.Int).Value = query.PageSize;
                    cmd.Parameters.Add("@sqlCount", System.Data.SqlDbType.NText).Value = sqlCount.ToString();
                    // This tells the procedure whether to run @sqlCount as a second result set; it
                    // is false only when paging is off.
                    cmd.Parameters.Add("@returnRecordCount", SqlDbType.Bit).Value = returnRecordCount;


                    PagingDataSet<GuestbookPost> posts = new PagingDataSet<GuestbookPost>();
                    conn.Open();
                    using (SqlDataReader reader = cmd.ExecuteReader(System.Data.CommandBehavior.CloseConnection))
                    {
                        // Each row of the first result set becomes one post, in the order the
                        // procedure returns them.
                        while (reader.Read())
                        {
                            posts.Records.Add(GuestbookDataProvider.PopulateGuestbookPostFromIDataReader(reader));
                        }
                        // With counting on, the total comes from the second result set; if that
                        // set is missing or empty, the total stays as PagingDataSet initialises
                        // it. With counting off, the total is just the number of rows read.
                        if (returnRecordCount)
                        {
                            if (reader.NextResult() && reader.Read())
                                posts.TotalRecords = Convert.ToInt32(reader[0]);

                            // The total is capped at MaxRecords, e.g. a count of 250 with
                            // MaxRecords 100 reports 100.
                            if (query.MaxRecords > 0 && posts.TotalRecords > query.MaxRecords)
                                posts.TotalRecords = query.MaxRecords;
                        }
                        else
                            posts.TotalRecords = posts.Records.Count;

                        reader.Close();
                    }
                    conn.Close();

                    // The result carries the one-based page index from the query, not the
                    // zero-based one sent to the procedure.
                    posts.PageIndex = query.PageIndex;
                    posts.PageSize = query.PageSize;

                    return posts;
                }
            }
        }

    }
}

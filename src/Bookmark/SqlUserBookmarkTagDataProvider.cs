/*
 * Stores and reads a user's bookmark tags, their links to bookmark items, and the site-wide tag
 * list in SQL Server through stored procedures. Each procedure name is prefixed with the
 * configured database owner. Every method gets its own connection from GetSqlConnection and
 * disposes it in a using block, so no connection is shared between calls. Create, update and
 * delete of a user tag all go through one procedure, which is told the operation by an @Action
 * value from DataAction. GetSiteTags works differently: it builds count SQL and page SQL as text,
 * passes both to a procedure, then reads the rows and an optional total.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using DalroNia.Common;
using DalroNia.Application;

namespace DalroNia.Bookmark
{
    /// <summary>
    /// Concrete Bookmark user bookmark tag data provider for MS SQL Server
    /// </summary>
    public sealed class SqlUserBookmarkTagDataProvider : UserBookmarkTagDataProvider
    {
        #region Private Instance Fields
        /// <summary>
        /// Joined with a dot in front of every procedure and table name, e.g.
        /// "dbo.pribenix_BookmarkUserTags_Get"; the constructor overwrites this default with the
        /// value it is given.
        /// </summary>
        private string databaseOwner = "dbo";
        /// <summary>
        /// Read only when a connection is created, so setting ConnectionString later affects only
        /// later calls.
        /// </summary>
        private string connectionString = null;
        #endregion


        /// <summary>
        /// Public constructor
        /// </summary>
        /// <param name="databaseOwner"></param>
        /// <param name="connectionString"></param>
        public SqlUserBookmarkTagDataProvider(string databaseOwner, string connectionString)
        {
            this.connectionString = connectionString;
            this.databaseOwner = databaseOwner;
        }

        /// <summary>
        /// Create a user tag
        /// </summary>
        /// <param name="userTag"></param>
        /// <returns>new tag ID</returns>
        public override int CreateUserTag(UserTag userTag)
        {
            using (SqlConnection cn = GetSqlConnection())
            {
                // Create sends the user, the name and an output @TagID; the ID the procedure
                // assigns is read back from that parameter after execution.
                SqlCommand cmd = new SqlCommand(databaseOwner + ".pribenix_BookmarkUserTag_CreateUpdateDelete", cn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("@Action", SqlDbType.Int).Value = (int)DataAction.Create;
                cmd.Parameters.Add("@UserID", SqlDbType.Int).Value = userTag.UserID;
                // Because the parameter size is 64, longer tag names are cut to 64 characters when
                // sent.
                cmd.Parameters.Add("@TagName", SqlDbType.NVarChar, 64).Value = userTag.TagName;
                cmd.Parameters.Add("@TagID", SqlDbType.Int).Direction = ParameterDirection.Output;

                Int32 rowsAffected = -1;

                cn.Open();
                rowsAffected = cmd.ExecuteNonQuery();
                cn.Close();

                // A row count of -1 is treated as failure and -1 is returned. Any other count,
                // including 0, reads @TagID, and the int cast throws if the procedure left it
                // DBNull.
                if (rowsAffected == -1)
                {
                    return -1;
                }
                else
                {
                    return (int)cmd.Parameters["@TagID"].Value;
                }
                
            }
            

        }

        /// <summary>
        /// Update a user tag
        /// </summary>
        /// <param name="userTag"></param>
        /// <returns>bool</returns>
        public override bool UpdateUserTag(UserTag userTag)
        {
            using (SqlConnection cn = GetSqlConnection())
            {
                SqlCommand cmd = new SqlCommand(databaseOwner + ".pribenix_BookmarkUserTag_CreateUpdateDelete", cn);
                cmd.CommandType = CommandType.StoredProcedure;
                // Same procedure as CreateUserTag, but here @TagID is an input that names the tag
                // to change.
                cmd.Parameters.Add("@Action", SqlDbType.Int).Value = (int)DataAction.Update;
                cmd.Parameters.Add("@UserID", SqlDbType.Int).Value = userTag.UserID;
                cmd.Parameters.Add("@TagName", SqlDbType.NVarChar, 64).Value = userTag.TagName;
                cmd.Parameters.Add("@TagID", SqlDbType.Int).Value = userTag.TagID;


                Int32 rowsAffected = -1;

                cn.Open();
                rowsAffected = cmd.ExecuteNonQuery();
                cn.Close();

                // Reports true for any count other than -1, so an update that matched no rows
                // (count 0) still returns true.
                return rowsAffected != -1 ? true : false;
            }
        }

        /// <summary>
        /// Delete a tag by tag ID
        /// </summary>
        /// <param name="tagID"></param>
        public override void DeleteUserTag(int tagID)
        {
            using (SqlConnection cn = GetSqlConnection())
            {
                SqlCommand cmd = new SqlCommand(databaseOwner + ".pribenix_BookmarkUserTag_CreateUpdateDelete", cn);
                cmd.CommandType = CommandType.StoredProcedure;
                // Delete sends only the action and the tag ID; @UserID and @TagName are not
                // passed.
                cmd.Parameters.Add("@Action", SqlDbType.Int).Value = (int)DataAction.Delete;
                cmd.Parameters.Add("@TagID", SqlDbType.Int).Value = tagID;


                cn.Open();
                cmd.ExecuteNonQuery();
                cn.Close();
            }
        }

        
        /// <summary>
        /// Retrive all tags of a user
        /// </summary>
        /// <param name="userID"></param>
        /// <returns></returns>
        public override Dictionary<string, UserTag> GetUserTags(int userID)
        {
            using (SqlConnection cn = GetSqlConnection())
            {
                SqlCommand cmd = new SqlCommand(databaseOwner + ".pribenix_BookmarkUserTags_Get", cn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("@UserID", SqlDbType.Int).Value = userID;

                Dictionary<string, UserTag> tagList = new Dictionary<string, UserTag>();

                cn.Open();
                // CommandBehavior.CloseConnection closes the connection when the reader closes, so
                // the later Close and the using disposal have no further effect.
                using (SqlDataReader reader = cmd.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    while (reader.Read())
                    {
                        // Tags are keyed by their culture-sensitive lower-cased name so lookups
                        // ignore case; two tags whose names differ only in case make
                        // Dictionary.Add throw.
                        UserTag tag = UserTagDataProvider.PopulateUserTagFromIDataReader(reader);
                        // tag name could be case insensitive
                        tagList.Add(tag.TagName.ToLower(), tag);
                    }
                    reader.Close();
                }
                cn.Close();

                return tagList;
            }

        }


        /// <summary>
        /// Get user tags of a bookmark item
        /// </summary>
        /// <param name="itemID"></param>
        /// <returns></returns>
        public override List<UserTag> GetUserTagsOfItem(int itemID)
        {
            using (SqlConnection cn = GetSqlConnection())
            {
                SqlCommand cmd = new SqlCommand(databaseOwner + ".pribenix_BookmarkUserTags_GetOfItemID", cn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("@ItemID", SqlDbType.Int).Value = itemID;

                List<UserTag> tagList = new List<UserTag>();

                cn.Open();
                using (SqlDataReader reader = cmd.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    while (reader.Read())
                    {
                        UserTag tag = UserTagDataProvider.PopulateUserTagFromIDataReader(reader);

                        tagList.Add(tag);
                    }
                    reader.Close();
                }
                cn.Close();

                return tagList;
            }
        }

        /// <summary>
        /// Update the relationship of user tags and bookmark items
        /// </summary>
        /// <param name="itemID"></param>
        /// <param name="tagIDs"></param>
        public override void UpdateUserTagsOfItem(int itemID, List<int> tagIDs)
        {
            using (SqlConnection cn = GetSqlConnection())
            {
                // Runs in two steps on one open connection: first every tag link of the item is
                // deleted, then the same command is reused for the update procedure, keeping
                // @ItemID and adding @TagID.
                SqlCommand cmd = new SqlCommand(databaseOwner + ".pribenix_UserBookmarksInUserTag_Delete", cn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("@ItemID", SqlDbType.Int).Value = itemID;

                cn.Open();
                cmd.ExecuteNonQuery();
                

                cmd.CommandText = databaseOwner + ".pribenix_UserBookmarksInUserTag_Update";
                cmd.Parameters.Add("@TagID", SqlDbType.Int);
                // One call per tag ID: item 7 with tags [3, 5] runs delete(7), update(7,3),
                // update(7,5), and an empty list leaves the item with no links. No transaction
                // spans the calls, so a failure partway keeps the delete and any links already
                // added.
                foreach (int tagID in tagIDs)
                {
                    cmd.Parameters["@TagID"].Value = tagID;
                    cmd.ExecuteNonQuery();
                }

                cn.Close();
            }
        }

        /// <summary>
        /// Delete the relationship of bookmark item and all its tags
        /// </summary>
        /// <param name="itemID"></param>
        public override void DeleteInUserTagsOfItem(int itemID)
        {
            using (SqlConnection cn = GetSqlConnection())
            {
                // Same delete procedure as the first step of UpdateUserTagsOfItem.
                SqlCommand cmd = new SqlCommand(databaseOwner + ".pribenix_UserBookmarksInUserTag_Delete", cn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("@ItemID", SqlDbType.Int).Value = itemID;

                cn.Open();
                cmd.ExecuteNonQuery();
                cn.Close();
            }
        }

        /// <summary>
        /// Delete a tag from Bookmark's global site tag list
        /// </summary>
        /// <param name="siteTagName"></param>
        public override void DeleteSiteTag(string siteTagName)
        {
            using (SqlConnection cn = GetSqlConnection())
            {
                SqlCommand cmd = new SqlCommand(databaseOwner + ".pribenix_BookmarkSiteTag_Delete", cn);
                cmd.CommandType = CommandType.StoredProcedure;
                // The site tag is matched by name only; no ID is passed.
                cmd.Parameters.Add("@TagName", SqlDbType.NVarChar, 64).Value = siteTagName;

                cn.Open();
                cmd.ExecuteNonQuery();
                cn.Close();
            }
        }

        /// <summary>
        /// Retrive a list of site tags from Bookmark's global site tag list
        /// </summary>
        /// <param name="query"></param>
        /// <returns></returns>
        public override PagingDataSet<SiteTag> GetSiteTags(SiteTagQuery query)
        {
            using (SqlConnection cn = GetSqlConnection())
            {
                SqlCommand cmd = new SqlCommand(databaseOwner + ".pribenix_BookmarkSiteTags_Get", cn);
                cmd.CommandType = CommandType.StoredProcedure;

                Boolean returnRecordCount = true;

                // Both statements begin with the read-uncommitted setting, so the count query and
                // the page query read without waiting on other transactions' locks.
                StringBuilder sbSqlGetTotalCount = new StringBuilder("SET Transaction Isolation Level Read UNCOMMITTED select ");
                StringBuilder sbSqlGetData = new StringBuilder("SET Transaction Isolation Level Read UNCOMMITTED select ");
                // Chooses the TOP clause. With paging off it is TOP PageSize and no count is
                // requested. Otherwise, if MaxRecords is positive it is TOP MaxRecords. Failing
                // that it is TOP PageSize*PageIndex, enough rows to reach the end of the requested
                // page: PageSize 20 and PageIndex 3 give TOP 60.
                if (!query.EnablePaging)
                {
                    sbSqlGetData.AppendFormat(" Top {0} ", query.PageSize);
                    returnRecordCount = false;
                }
                else if (query.MaxRecords > 0)
                {
                    sbSqlGetData.AppendFormat(" Top {0} ", query.MaxRecords);
                }
                else
                {
                    sbSqlGetData.AppendFormat(" Top {0} ", query.PageSize * query.PageIndex);
                }


                sbSqlGetTotalCount.Append(" count(*) ");
                sbSqlGetData.Append(" S.TagName ");

                StringBuilder sbSqlBody = new StringBuilder();
                sbSqlBody.AppendFormat(" FROM {0}.pribenix_BookmarkSiteTags S ", databaseOwner);

                // "WHERE 1 = 1" lets the filter be appended as "and ..." whether or not it is the
                // first condition.
                StringBuilder sbWhere = new StringBuilder(" WHERE 1 = 1 ");

                // The name filter is a prefix LIKE with single quotes doubled, so O'Neil becomes
                // like 'O''Neil%'; a null or empty filter adds no condition.
                StringBuilder sbOrderBy = new StringBuilder(" ORDER BY ");

                // filtering
                if (!string.IsNullOrEmpty(query.TagNameFilter)) sbWhere.AppendFormat(" and S.TagName like '{0}%' ", query.TagNameFilter.Replace("'", "''"));

                // sorting
                switch (query.SortBy)
                {
                    // ItemCount is also used for any unlisted sort value; the order is ascending
                    // unless SortOrder is Descending, which appends desc.
                    case SiteTagsSortBy.ByItemCount:
                        sbOrderBy.Append(" S.ItemCount ");
                        break;
                    case SiteTagsSortBy.ByUserCount:
                        sbOrderBy.Append(" S.UserCount ");
                        break;
                    case SiteTagsSortBy.ByLastModified:
                        sbOrderBy.Append(" S.LastModified ");
                        break;

                    default:
                        sbOrderBy.Append(" S.ItemCount ");
                        break;
                }
                if (query.SortOrder == Common.SortOrder.Descending) sbOrderBy.Append(" desc");

                // get total count and the final SQL string
                sbSqlGetTotalCount.Append(sbSqlBody.ToString());
                // The count query gets the body and the WHERE clause but no ORDER BY, so it counts
                // the same filtered rows without sorting them.
                sbSqlGetTotalCount.Append(sbWhere.ToString());

                sbSqlGetData.Append(sbSqlBody.ToString());
                sbSqlGetData.Append(sbWhere.ToString());
                sbSqlGetData.Append(sbOrderBy.ToString());

                cmd.Parameters.Add("@SqlPopulate", SqlDbType.NText).Value = sbSqlGetData.ToString();
                // The page index is sent zero-based, so query page 1 is sent as 0.
                cmd.Parameters.Add("@PageIndex", SqlDbType.Int).Value = query.PageIndex - 1;
                cmd.Parameters.Add("@PageSize", SqlDbType.Int).Value = query.PageSize;

                cmd.Parameters.Add("@sqlCount", SqlDbType.NText).Value = sbSqlGetTotalCount.ToString();
                cmd.Parameters.Add("@returnRecordCount", SqlDbType.Bit).Value = returnRecordCount;

                PagingDataSet<SiteTag> bitmarkSearchResult = new PagingDataSet<SiteTag>();
                

                cn.Open();
                // The first result set holds the tag rows; when a count was requested, the first
                // column of the next result set is read as the total.
                using (SqlDataReader reader = cmd.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    // read data
                    while (reader.Read())
                    {
                        bitmarkSearchResult.Records.Add(UserTagDataProvider.PopulateSiteTagFromIDataReader(reader));
                    }

                    // read record count
                    if (returnRecordCount)
                    {
                        if (reader.NextResult() && reader.Read()) bitmarkSearchResult.TotalRecords = Convert.ToInt32(reader[0]);

                        // The total is capped at MaxRecords: 500 matching tags with MaxRecords 100
                        // give a total of 100.
                        if (query.MaxRecords > 0 && (bitmarkSearchResult.TotalRecords > query.MaxRecords))
                            bitmarkSearchResult.TotalRecords = query.MaxRecords;
                    }
                    // no need to return record count
                    else
                    {
                        // With no count query, the total is simply the number of rows read, which
                        // is at most PageSize.
                        bitmarkSearchResult.TotalRecords = bitmarkSearchResult.Records.Count;
                    }

                    reader.Close();
                }
                cmd.Dispose();
                cn.Close();

                // The result carries the query's own one-based page index, not the zero-based
                // value sent to the procedure.
                bitmarkSearchResult.PageIndex = query.PageIndex;
                bitmarkSearchResult.PageSize = query.PageSize;

                return bitmarkSearchResult;



            }
        }




        #region Private utility methods
        /// <summary>
        /// Errors thrown while constructing the SqlConnection, such as a malformed connection
        /// string, are replaced by a PRIBENIXException; failures to reach the server come later at
        /// Open and are not wrapped here.
        /// </summary>
        private SqlConnection GetSqlConnection()
        {
            try
            {
                return new SqlConnection(ConnectionString);
            }
            catch
            {
                throw new PRIBENIXException(ExceptionType.SQLConnectionStringError, "SQL Connection String is invalid.");
            }
        }
        #endregion


        /// <summary>
        /// The connection string
        /// </summary>
        public string ConnectionString
        {
            get { return connectionString; }
            set { connectionString = value; }
        }


    }
}

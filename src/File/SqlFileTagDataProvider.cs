/*
 * Stores and reads file tags in SQL Server: per-user tags, the links between an item and those
 * tags, and site-wide tags. Every method builds its own connection through GetSqlConnection inside
 * a using block and calls a stored procedure prefixed with databaseOwner. User tags are created,
 * updated and deleted through one procedure, with the parameters sent deciding the operation. Item
 * links are replaced by a delete followed by one call per tag ID. Site tags are listed by
 * assembling a SELECT as text and passing it to a procedure with page index, page size and a
 * total-records output.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using DalroNia.Application;
using DalroNia.Common;
using DalroNia.Club;

namespace DalroNia.File
{
    /// <summary>
    /// Summary description for SqlFileTagDataProvider.
    /// </summary>
	public sealed class SqlFileTagDataProvider : FileTagDataProvider
	{
        /// <summary>
        /// Schema owner prefixed to every procedure name and to the table named in the site-tag
        /// SELECT; the constructor replaces this default.
        /// </summary>
        private String databaseOwner = "dbo";
        private String connectionString = null;

        #region Constructors
        public SqlFileTagDataProvider(String databaseOwner, String connectionString)
        {
            this.connectionString = connectionString;
            this.databaseOwner = databaseOwner;
        }
        #endregion

        #region User Tags
        /// <summary>
        /// Creates a new user tag.
        /// </summary>
        /// <param name="userTag"></param>
        /// <returns></returns>
        public override Int32 CreateUserTag(UserTag userTag)
        {
            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand comm = new SqlCommand(databaseOwner + ".pribenix_FileUserTag_CreateUpdateDelete", conn);
                comm.CommandType = CommandType.StoredProcedure;
                comm.Parameters.Add("@UserID", SqlDbType.Int).Value = userTag.UserID;
                comm.Parameters.Add("@TagName", SqlDbType.NVarChar, 64).Value = userTag.TagName;
                // @TagID is output-only here; the procedure supplies the new tag's ID, which is
                // read after execution.
                comm.Parameters.Add("@TagID", SqlDbType.Int).Direction = ParameterDirection.Output;

                Int32 rowAffected = -1;
                conn.Open();
                rowAffected = comm.ExecuteNonQuery();
                conn.Close();

                // ExecuteNonQuery returns -1 when no row count is reported, and in that case -1 is
                // returned without reading the output; otherwise the output is cast to Int32, so a
                // new tag with ID 42 returns 42.
                if (rowAffected == -1)
                    return -1;

                return (Int32)comm.Parameters["@TagID"].Value;
            }
        }

        /// <summary>
        /// Updates a user tag.
        /// </summary>
        /// <param name="userTag"></param>
        /// <returns></returns>
        public override Boolean UpdateUserTag(UserTag userTag)
        {
            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand comm = new SqlCommand(databaseOwner + ".pribenix_FileUserTag_CreateUpdateDelete", conn);
                comm.CommandType = CommandType.StoredProcedure;
                comm.Parameters.Add("@UserID", SqlDbType.Int).Value = userTag.UserID;
                comm.Parameters.Add("@TagName", SqlDbType.NVarChar, 64).Value = userTag.TagName;
                // Same procedure and parameters as CreateUserTag, except that @TagID is an input
                // holding the existing ID.
                comm.Parameters.Add("@TagID", SqlDbType.Int).Value = userTag.TagID;

                Int32 rowAffected = -1;
                conn.Open();
                rowAffected = comm.ExecuteNonQuery();
                conn.Close();
                // Only a reported count of -1 gives false; a count of 0 still returns true.
                return rowAffected == -1 ? false : true;
            }
        }

        /// <summary>
        /// Deletes a user tag.
        /// </summary>
        /// <param name="tagID"></param>
        public override void DeleteUserTag(Int32 tagID)
        {
            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand comm = new SqlCommand(databaseOwner + ".pribenix_FileUserTag_CreateUpdateDelete", conn);
                comm.CommandType = CommandType.StoredProcedure;
                // Deletion is requested through the @DeleteTag flag plus the tag ID; the user and
                // name parameters are not sent.
                comm.Parameters.Add("@DeleteTag", SqlDbType.Bit).Value = true;
                comm.Parameters.Add("@TagID", SqlDbType.Int).Value = tagID;
                conn.Open();
                comm.ExecuteNonQuery();
                conn.Close();
            }
        }

        /// <summary>
        /// Gets all the user tags.
        /// </summary>
        /// <param name="userID"></param>
        /// <returns></returns>
        public override Dictionary<String, UserTag> GetUserTags(Int32 userID)
        {
            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand comm = new SqlCommand(databaseOwner + ".pribenix_FileUserTags_Get", conn);
                comm.CommandType = CommandType.StoredProcedure;
                comm.Parameters.Add("@UserID", SqlDbType.Int).Value = userID;

                Dictionary<String, UserTag> userTags = new Dictionary<String, UserTag>();
                conn.Open();
                using (SqlDataReader reader = comm.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    while (reader.Read())
                    {
                        UserTag tag = PopulateUserTagFromIDataReader(reader);
                        // Keys are lower-cased tag names, so "Photo" is stored under "photo"; if
                        // two returned names differ only in case, Dictionary.Add throws an
                        // ArgumentException on the second.
                        userTags.Add(tag.TagName.ToLower(), tag);
                    }
                    reader.Close();
                }
                conn.Close();

                return userTags;
            }
        }

        /// <summary>
        /// Get all the user tags of file.
        /// </summary>
        /// <param name="itemID"></param>
        /// <returns></returns>
        public override List<UserTag> GetUserTagsOfItem(Int32 itemID)
        {
            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand comm = new SqlCommand(databaseOwner + ".pribenix_FileUserTags_GetOfItemID", conn);
                comm.CommandType = CommandType.StoredProcedure;
                comm.Parameters.Add("@ItemID", SqlDbType.Int).Value = itemID;

                // Empty list when the item has no tags.
                List<UserTag> UserTags = new List<UserTag>();
                conn.Open();
                using (SqlDataReader reader = comm.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    while (reader.Read())
                    {
                        UserTags.Add(PopulateUserTagFromIDataReader(reader));
                    }
                    reader.Close();
                }
                conn.Close();

                return UserTags;
            }
        }

        /// <summary>
        /// Updates file user tags.
        /// </summary>
        /// <param name="itemID"></param>
        public override void UpdateUserTagsOfItem(Int32 itemID, List<Int32> tagIDs)
        {
            // Existing links for the item are removed first and new ones are then added on the
            // same open connection, so the stored links are replaced by tagIDs; an empty list
            // leaves the item with none.
            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand comm = new SqlCommand(databaseOwner + ".pribenix_FilesInUserTag_Delete", conn);
                comm.CommandType = CommandType.StoredProcedure;
                comm.Parameters.Add("@ItemID", SqlDbType.Int).Value = itemID;
                conn.Open();
                comm.ExecuteNonQuery();

                // The command is reused: @ItemID stays attached from the delete and @TagID is
                // added once, then only its value changes; for tagIDs {3, 7} the update procedure
                // runs twice, with 3 and then 7.
                comm.CommandText = databaseOwner + ".pribenix_FilesInUserTag_Update";
                comm.Parameters.Add("@TagID", SqlDbType.Int);
                foreach (Int32 tagID in tagIDs)
                {
                    comm.Parameters["@TagID"].Value = tagID;
                    comm.ExecuteNonQuery();
                }

                conn.Close();
            }
        }

        /// <summary>
        /// Deletes file user tags.
        /// </summary>
        /// <param name="itemID"></param>
        public override void DeleteInUserTagsOfItem(Int32 itemID)
        {
            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand comm = new SqlCommand(databaseOwner + ".pribenix_FilesInUserTag_Delete", conn);
                comm.CommandType = CommandType.StoredProcedure;
                comm.Parameters.Add("@ItemID", SqlDbType.Int).Value = itemID;
                conn.Open();
                comm.ExecuteNonQuery();
                conn.Close();
            }
        }
        #endregion

        #region SiteTags
        /// <summary>
        /// Deletes a site tag.
        /// </summary>
        /// <param name="siteTagName"></param>
        public override void DeleteSiteTag(String siteTagName)
        {
            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand comm = new SqlCommand(databaseOwner + ".pribenix_FileSiteTag_Delete", conn);
                comm.CommandType = CommandType.StoredProcedure;
                // Site tags are addressed by name, up to 64 characters, not by ID.
                comm.Parameters.Add("@TagName", SqlDbType.NVarChar, 64).Value = siteTagName;
                conn.Open();
                comm.ExecuteNonQuery();
                conn.Close();
            }
        }

        /// <summary>
        /// GetSiteTags
        /// </summary>
        /// <param name="query"></param>
        /// <returns></returns>
        public override PagingDataSet<SiteTag> GetSiteTags(SiteTagQuery query)
        {
            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand comm = new SqlCommand(databaseOwner + ".pribenix_FileSiteTags_Get", conn);
                comm.CommandType = CommandType.StoredProcedure;

                // The prefix makes the assembled SELECT read under READ UNCOMMITTED isolation, so
                // it does not wait on rows that other transactions have locked.
                StringBuilder sqlPopulate = new StringBuilder("SET Transaction Isolation Level Read UNCOMMITTED ");
                StringBuilder sbSelect = new StringBuilder(" select ");
                // TOP is added only for a positive MaxRecords; zero or a negative value means no
                // limit.
                if (query.MaxRecords > 0)
                    sbSelect.AppendFormat(" Top {0} ", query.MaxRecords);

                sbSelect.Append(" S.TagName ");

                StringBuilder sbFrom = new StringBuilder();
                sbFrom.AppendFormat(" FROM {0}.pribenix_FileSiteTags S ", databaseOwner);

                // WHERE 1 = 1 lets the optional filter begin with "and". That filter matches names
                // that start with the given text, with single quotes doubled, so o'k becomes like
                // 'o''k%'.
                StringBuilder sbWhere = new StringBuilder(" WHERE 1 = 1 ");
                StringBuilder sbOrderBy = new StringBuilder(" ORDER BY ");

                // Tag Name filter
                if (!String.IsNullOrEmpty(query.TagNameFilter))
                    sbWhere.AppendFormat(" and S.TagName like '{0}%' ", query.TagNameFilter.Replace("'", "''"));

                // Sorting
                switch (query.SortBy)
                {
                    // LastUpdated maps to S.LastModified; any SortBy value not listed falls to the
                    // default and sorts by S.ItemCount.
                    case SiteTagsSortBy.DateCreated:
                        sbOrderBy.Append(" S.DateCreated ");
                        break;
                    case SiteTagsSortBy.UserCount:
                        sbOrderBy.Append(" S.UserCount ");
                        break;
                    case SiteTagsSortBy.LastUpdated:
                        sbOrderBy.Append(" S.LastModified ");
                        break;
                    default:
                        sbOrderBy.Append(" S.ItemCount "); 
                        break;
                }

                // Only Descending adds "desc"; any other order leaves SQL's default ascending
                // order.
                if (query.SortOrder == Common.SortOrder.Descending)
                    sbOrderBy.Append(" desc");

                // Combine 
                sqlPopulate.Append(sbSelect.ToString());
                // Parts join as SELECT, FROM, WHERE, ORDER BY; with MaxRecords 10, filter "ab",
                // owner "dbo" and UserCount descending the text is roughly: SET Transaction
                // Isolation Level Read UNCOMMITTED select Top 10 S.TagName FROM
                // dbo.pribenix_FileSiteTags S WHERE 1 = 1 and S.TagName like 'ab%' ORDER BY
                // S.UserCount desc.
                sqlPopulate.Append(sbFrom.ToString());
                sqlPopulate.Append(sbWhere.ToString());
                sqlPopulate.Append(sbOrderBy.ToString());

                comm.Parameters.Add("@SqlPopulate", SqlDbType.NText).Value = sqlPopulate.ToString();
                // The query's page index is one-based but the procedure receives it minus one, so
                // page 3 is sent as 2.
                comm.Parameters.Add("@PageIndex", SqlDbType.Int).Value = query.PageIndex - 1;
                comm.Parameters.Add("@PageSize", SqlDbType.Int).Value = query.PageSize;
                comm.Parameters.Add("@TotalRecords", SqlDbType.Int).Direction = ParameterDirection.Output;

                PagingDataSet<SiteTag> result = new PagingDataSet<SiteTag>();
                conn.Open();
                using (SqlDataReader reader = comm.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    while (reader.Read())
                    {
                        result.Records.Add(PopulateSiteTagFromIDataReader(reader));
                    }
                    reader.Close();
                    // Output parameters are filled only after the reader is closed, so
                    // TotalRecords is read after Close.
                    result.TotalRecords = (Int32)comm.Parameters["@TotalRecords"].Value;
                }

                comm.Dispose();
                conn.Close();

                // The page data echoes the request, so PageIndex is one-based again and PageSize
                // is the requested size even when fewer records came back.
                result.PageIndex = query.PageIndex;
                result.PageSize = query.PageSize;
                return result;
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// A malformed connection string makes the SqlConnection constructor throw, and that is
        /// rethrown as a PRIBENIXException of type DataProvider.
        /// </summary>
        private SqlConnection GetSqlConnection()
        {
            try
            {
                return new SqlConnection(ConnectionString);
            }
            catch
            {
                throw new PRIBENIXException(ExceptionType.DataProvider, "SQL Connection String is invalid.");
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Each method reads this when it creates its connection, so a new value applies only to
        /// later calls.
        /// </summary>
        public String ConnectionString
        {
            get { return connectionString; }
            set { connectionString = value; }
        }
        #endregion
    }
}

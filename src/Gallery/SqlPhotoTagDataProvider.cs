/*
 * Implements photo tag storage on SQL Server. Each method opens its own SqlConnection from the
 * stored connection string and calls a stored procedure whose name is prefixed with the database
 * owner. Returned rows are mapped with the UserTagDataProvider helpers. One procedure handles
 * creating, renaming and deleting user tags, and which of these it does depends on the parameters
 * supplied. Site tag listing builds a SELECT statement in code and passes it as text to a paging
 * procedure, which returns one page of rows plus the total count.
 */
using System;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using System.Text;

using DalroNia.Common;
using DalroNia.Configuration;

using MiroVel.ImageMetadata;

using DalroNia.Application;

namespace DalroNia.Gallery
{
    /// <summary>
    /// 针对 Microsoft‘ SQL Server数据库的图片应用程序数据访问层
    /// </summary>
    public class SqlPhotoTagDataProvider : PhotoTagDataProvider
    {
        /// <summary>
        /// Schema prefix put in front of every procedure and table name; the constructor always
        /// overwrites the "dbo" default.
        /// </summary>
        private string databaseOwner = "dbo";
        private string connectionString = null;

        /// <summary>
        /// Neither argument is checked here; a bad connection string only surfaces when
        /// GetSqlConnection is called.
        /// </summary>
        public SqlPhotoTagDataProvider(string databaseOwner, string connectionString)
        {
            this.connectionString = connectionString;
            this.databaseOwner = databaseOwner; 
        }

        #region Tag members

        public override int CreateUserTag(UserTag userTag)
        {
            int tagID = 0;
            int affetedRows = 0;

            using (SqlConnection 
                conn = GetSqlConnection())
            {
                SqlCommand cmd = new SqlCommand(databaseOwner + ".pribenix_PhotoUserTag_CreateUpdateDelete", conn);
                cmd.CommandType = CommandType.StoredProcedure;

                // @TagID is sent as output only, together with @UserID, which is how this call
                // differs from the update and delete calls to the same procedure.
                cmd.Parameters.Add("@TagID", SqlDbType.Int).Direction = ParameterDirection.Output;
                cmd.Parameters.Add("@UserID", SqlDbType.Int).Value = userTag.UserID;
                cmd.Parameters.Add("@TagName", SqlDbType.NVarChar, 64).Value = userTag.TagName;

                conn.Open();
                affetedRows = cmd.ExecuteNonQuery();
                // ExecuteNonQuery returns -1 when the procedure reports no affected-row count, and
                // that is passed on as the failure value.
                if (affetedRows == -1)
                    tagID = -1;
                else
                {
                    try
                    {
                        userTag.TagID = Convert.ToInt32(cmd.Parameters["@TagID"].Value);
                        tagID = userTag.TagID;
                    }
                    catch { }
                }
                cmd.Dispose();
                conn.Close();
            }
            return tagID;
        }

        public override bool UpdateUserTag(UserTag userTag)
        {
            int affetedRows = 0;
            using (SqlConnection
                conn = GetSqlConnection())
            {
                SqlCommand cmd = new SqlCommand(databaseOwner + ".pribenix_PhotoUserTag_CreateUpdateDelete", conn);
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.Parameters.Add("@TagID", SqlDbType.Int).Value = userTag.TagID;
                cmd.Parameters.Add("@TagName", SqlDbType.NVarChar, 64).Value = userTag.TagName;

                conn.Open();
                affetedRows = cmd.ExecuteNonQuery();
                
                cmd.Dispose();
                conn.Close();
            }
            if (affetedRows == -1)
                return false;
            else
                return true;
        }

        public override void DeleteUserTag(int tagID)
        {
            using (SqlConnection
                conn = GetSqlConnection())
            {
                SqlCommand cmd = new SqlCommand(databaseOwner + ".pribenix_PhotoUserTag_CreateUpdateDelete", conn);
                cmd.CommandType = CommandType.StoredProcedure;

                // The @DeleteTag bit tells the shared procedure to delete the tag with this ID.
                cmd.Parameters.Add("@DeleteTag", SqlDbType.Bit).Value = true;
                cmd.Parameters.Add("@TagID", SqlDbType.Int).Value = tagID;

                conn.Open();
                cmd.ExecuteNonQuery();
                cmd.Dispose();
                conn.Close();
            }
        }

        /// <summary>
        /// Keys are tag names lowercased, so callers must lowercase a name before looking it up.
        /// Two tags whose names differ only in case make Dictionary.Add throw ArgumentException.
        /// </summary>
        public override System.Collections.Generic.Dictionary<string,UserTag> GetUserTags(int userID)
        {
            using (SqlConnection
                conn = GetSqlConnection())
            {
                SqlCommand cmd = new SqlCommand(databaseOwner + ".pribenix_PhotoUserTags_GetByUserID", conn);
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.Parameters.Add("@UserID", SqlDbType.Int).Value = userID;

                conn.Open();
                System.Collections.Generic.Dictionary<string, UserTag> dict
                    = new System.Collections.Generic.Dictionary<string, UserTag>();
                // CommandBehavior.CloseConnection closes the connection together with the reader;
                // the later conn.Close then has no further effect.
                using (SqlDataReader dr = cmd.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    while (dr.Read())
                    {
                        UserTag tag = UserTagDataProvider.PopulateUserTagFromIDataReader(dr, true);
                        dict.Add(tag.TagName.ToLower(), tag);
                    }
                    dr.Close();
                }
                cmd.Dispose();
                conn.Close();

                return dict;
            }
        }

        public override System.Collections.Generic.List<UserTag> GetUserTagsOfItem(int itemID)
        {
            using (SqlConnection
                conn = GetSqlConnection())
            {
                SqlCommand cmd = new SqlCommand(databaseOwner + ".pribenix_PhotoUserTags_GetByThreadID", conn);
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.Parameters.Add("@ItemID", SqlDbType.Int).Value = itemID;

                conn.Open();
                System.Collections.Generic.List<UserTag> list
                    = new System.Collections.Generic.List<UserTag>();
                using (SqlDataReader dr = cmd.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    while (dr.Read())
                    {
                        UserTag tag = UserTagDataProvider.PopulateUserTagFromIDataReader(dr, true);
                        list.Add(tag);
                    }
                    dr.Close();
                }
                cmd.Dispose();
                conn.Close();

                return list;
            }
        }

        /// <summary>
        /// Replaces the item's whole tag set. All existing links are deleted first, then one insert
        /// runs per tag ID. An empty list therefore leaves the item with no tags.
        /// </summary>
        public override void UpdateUserTagsOfItem(int itemID, System.Collections.Generic.List<int> tagIDs)
        {
            using (SqlConnection
                conn = GetSqlConnection())
            {
                SqlCommand cmd = new SqlCommand(databaseOwner + ".pribenix_PhotosInUserTag_Delete", conn);
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.Parameters.Add("@ItemID", SqlDbType.Int).Value = itemID;

                conn.Open();

                cmd.ExecuteNonQuery();

                // The same command object is reused, so @ItemID stays attached and is sent with
                // every insert. Only @TagID's value changes on each pass of the loop.
                cmd.CommandText = databaseOwner + ".pribenix_PhotosInUserTag_Update";
                cmd.Parameters.Add("@TagID", SqlDbType.Int);

                foreach (int tagID in tagIDs)
                {
                    cmd.Parameters["@TagID"].Value = tagID;
                    cmd.ExecuteNonQuery();
                }
                conn.Close();
            }
        }

        public override void DeleteInUserTagsOfItem(int itemID)
        {
            using (SqlConnection
                conn = GetSqlConnection())
            {
                SqlCommand cmd = new SqlCommand(databaseOwner + ".pribenix_PhotosInUserTag_Delete", conn);
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.Parameters.Add("@ItemID", SqlDbType.Int).Value = itemID;

                conn.Open();

                cmd.ExecuteNonQuery();

                conn.Close();
            }
        }

        public override void DeleteSiteTag(string siteTagName)
        {
            using (SqlConnection
                conn = GetSqlConnection())
            {
                SqlCommand cmd = new SqlCommand(databaseOwner + ".pribenix_PhotoSiteTag_Delete", conn);
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.Parameters.Add("@TagName", SqlDbType.NVarChar, 64).Value = siteTagName;

                conn.Open();

                cmd.ExecuteNonQuery();

                conn.Close();
            }
        }

        /// <summary>
        /// Builds the SQL text for the paging procedure. A positive MaxRecords adds a TOP clause.
        /// TagNameFilter becomes a prefix LIKE, with single quotes doubled so the value stays
        /// inside the literal; for example O'B becomes like 'O''B%'. Sorting is by ItemCount unless
        /// Users is requested, and is ascending unless Descending is set.
        /// </summary>
        public override PagingDataSet<SiteTag> GetSiteTags(SiteTagQuery query)
        {
            using (SqlConnection
                conn = GetSqlConnection())
            {
                SqlCommand cmd = new SqlCommand(databaseOwner + ".pribenix_PhotoSiteTags_Get", conn);
                cmd.CommandType = CommandType.StoredProcedure;

                // Reading uncommitted data allows this listing to see rows from transactions that
                // have not committed.
                StringBuilder sb = new StringBuilder("SET Transaction Isolation Level Read UNCOMMITTED ");

                StringBuilder tableList = new StringBuilder();
                tableList.AppendFormat(" FROM {0}.pribenix_PhotoSiteTags S ", databaseOwner);

                StringBuilder select = new StringBuilder(" select ");
                //分页
                if (query.MaxRecords > 0)
                    select.AppendFormat(" Top {0} ", query.MaxRecords);
                //字段
                select.Append(" S.TagName ");

                // "1 = 1" lets every optional condition be appended with a leading "and".
                StringBuilder where = new StringBuilder(" WHERE 1 = 1 ");

                StringBuilder order = new StringBuilder(" ORDER BY ");

                //条件
                if (!string.IsNullOrEmpty(query.TagNameFilter))
                    where.AppendFormat(" and S.TagName like '{0}%' ", query.TagNameFilter.Replace("'", "''"));
                switch (query.SortBy)
                {
                    case SiteTagsSortBy.Items:
                        order.Append(" S.ItemCount ");
                        break;
                    case SiteTagsSortBy.Users:
                        order.Append(" S.UserCount ");
                        break;
                    default:
                        order.Append(" S.ItemCount ");
                        break;
                }

                if (query.SortOrder == DalroNia.Common.SortOrder.Descending)
                    order.Append(" desc");

                sb.Append(select.ToString());
                sb.Append(tableList.ToString());
                sb.Append(where.ToString());
                sb.Append(order.ToString());


                cmd.Parameters.Add("@SqlPopulate", SqlDbType.NText).Value = sb.ToString();

                // query.PageIndex is 1-based and the procedure receives it 0-based, so page 1 is
                // sent as 0; the returned set keeps the 1-based value.
                cmd.Parameters.Add("@PageIndex", SqlDbType.Int).Value = query.PageIndex - 1;
                cmd.Parameters.Add("@PageSize", SqlDbType.Int).Value = query.PageSize;
                cmd.Parameters.Add("@TotalRecords", SqlDbType.Int).Direction = ParameterDirection.Output;
                PagingDataSet<SiteTag> pds = new PagingDataSet<SiteTag>();
                conn.Open();
                using (SqlDataReader reader = cmd.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    while (reader.Read())
                        pds.Records.Add(UserTagDataProvider.PopulateSiteTagFromIDataReader(reader));
                    reader.Close();

                    // With SqlClient, output parameters are filled only after the reader has been
                    // closed, which is why this read comes after reader.Close().
                    pds.TotalRecords = (int)cmd.Parameters["@TotalRecords"].Value;

                }

                cmd.Dispose();
                conn.Close();
                pds.PageIndex = query.PageIndex;
                pds.PageSize = query.PageSize;
                return pds;
            }
        }
        #endregion

        /// <summary>
        /// Only constructs the connection without opening it; any exception the constructor raises,
        /// such as one for a malformed string, is replaced by a PRIBENIXException.
        /// </summary>
        private SqlConnection GetSqlConnection()
        {
            try
            {
                return new SqlConnection(ConnectionString);
            }
            catch
            {
                throw new PRIBENIXException(ExceptionType.InvalidSqlConnectionString,
                    "SQL Connection String is invalid.");
            }
        }

        /// <summary>
        /// Setting this changes the connection string used by every later call on this instance.
        /// </summary>
        public string ConnectionString
        {
            get { return connectionString; }
            set { connectionString = value; }
        }
    }
}

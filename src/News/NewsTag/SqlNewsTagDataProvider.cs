/*
 * Stores and reads news tags through SQL Server stored procedures, over a connection string and a
 * database owner prefix. Each method opens its own connection, builds a stored procedure command
 * named with the owner prefix, and maps rows with the inherited
 * PopulateApplicationTagFromIDataReader. Create, update and delete share one procedure steered by
 * an @Action code, while the paged listing builds its own SELECT text and hands it to a procedure
 * that runs it. Item tagging replaces an item's links by deleting them all and inserting one link
 * per tag ID.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using DalroNia.Configuration;
using DalroNia.Common;
using System.Text;
using System.Collections.Generic;
using DalroNia.Application;

namespace DalroNia.News
{
    public class SqlNewsTagDataProvider : NewsTagDataProvider
    {
        /// <summary>
        /// Schema owner put in front of every procedure and table name, such as
        /// dbo.pribenix_NewsTags; the constructor overwrites this default.
        /// </summary>
        private string databaseOwner = "dbo";
        private string connectionString = null;

        public SqlNewsTagDataProvider(string databaseOwner, string connectionString)
        {
            this.connectionString = connectionString;
            this.databaseOwner = databaseOwner;
        }

        /// <summary>
        /// Builds a fresh, unopened connection from the current ConnectionString on each call, so a
        /// value set through the property after construction is used by the next operation; any
        /// exception from the SqlConnection constructor is replaced by a PRIBENIXException marked
        /// as a data provider settings problem.
        /// </summary>
        private SqlConnection GetSqlConnection()
        {
            try
            {
                return new SqlConnection(this.ConnectionString);
            }
            catch
            {
                throw new PRIBENIXException(ExceptionType.DataProviderSettings, "SQL Connection String is invalid.");
            }
        }

        #region 公共属性
        public string ConnectionString 
        {
            set { connectionString = value; }
            get { return connectionString; }
        }
        #endregion

        #region 继承方法

        public override int CreateApplicationTag(ApplicationTag applicationTag)
        {
            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand cmd = new SqlCommand(this.databaseOwner + ".pribenix_NewsTag_CreateUpdateDelete", conn);
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.Parameters.Add("@Action", SqlDbType.Int).Value = 0;
                cmd.Parameters.Add("@TagID", SqlDbType.Int).Direction = ParameterDirection.Output;
                cmd.Parameters.Add("@TagName", SqlDbType.NVarChar, 64).Value = applicationTag.TagName; 
                cmd.Parameters.Add("@UserID", SqlDbType.Int).Value = applicationTag.UserID; 
                cmd.Parameters.Add("@Author", SqlDbType.NVarChar, 64).Value = applicationTag.Author; 

                int rowsAffected = -1;

                conn.Open();
                rowsAffected = cmd.ExecuteNonQuery();
                conn.Close();

                // When ExecuteNonQuery reports -1 rows, the method returns -1 and does not read
                // the output ID.
                if (rowsAffected == -1)
                {
                    return -1;
                } 

				return (int)(cmd.Parameters["@TagID"].Value);
            }
        }

        public override bool UpdateApplicationTag(ApplicationTag applicationTag)
        {
            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand cmd = new SqlCommand(databaseOwner + ".pribenix_NewsTag_CreateUpdateDelete", conn);
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.Parameters.Add("@Action", SqlDbType.Int).Value = 1;
                cmd.Parameters.Add("@TagID", SqlDbType.Int).Value = applicationTag.TagID;
                cmd.Parameters.Add("@TagName", SqlDbType.NVarChar, 64).Value = applicationTag.TagName; 

                int rowsAffected = -1;

                conn.Open();
                rowsAffected = cmd.ExecuteNonQuery();
                conn.Close();

                if (rowsAffected == -1)
                {
                    return false;
                } 

                return true;
            }
        }

        public override void DeleteApplicationTag(int tagID)
        {
            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand cmd = new SqlCommand(databaseOwner + ".pribenix_NewsTag_CreateUpdateDelete", conn);
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.Parameters.Add("@Action", SqlDbType.Int).Value = 2;
                cmd.Parameters.Add("@TagID", SqlDbType.Int).Value = tagID; 

                conn.Open();
                cmd.ExecuteNonQuery();
                conn.Close();
            }
        }

        /// <summary>
        /// Returns null when no row matches; if the procedure yields several rows, each one is
        /// mapped in turn and the last one wins.
        /// </summary>
        public override ApplicationTag GetApplicationTag(int tagID)
        {
            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand cmd = new SqlCommand(databaseOwner + ".pribenix_NewsTag_GetByTagID", conn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("@TagID", SqlDbType.Int).Value = tagID; 

                ApplicationTag tag = null;

                conn.Open();
                using (SqlDataReader reader = cmd.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    while (reader.Read())
                    {
                        tag = PopulateApplicationTagFromIDataReader(reader);
                    }
                    reader.Close();
                }

                conn.Close();
                return tag;
            }
        }

       
        /// <summary>
        /// Same lookup as the ID overload but by name, sent as NVarChar(64); null comes back when
        /// the name is not found, and the last row wins when several are returned.
        /// </summary>
        public override ApplicationTag GetApplicationTag(string tagName)
        {
            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand cmd = new SqlCommand(databaseOwner + ".pribenix_NewsTag_GetByTagName", conn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("@TagName", SqlDbType.NVarChar,64).Value = tagName;

                ApplicationTag tag = null;

                conn.Open();
                using (SqlDataReader reader = cmd.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    while (reader.Read())
                    {
						tag = PopulateApplicationTagFromIDataReader(reader);
                    }
                    reader.Close();
                }

                conn.Close();
                return tag;
            }
        }

        /// <summary>
        /// Builds two SQL texts, one selecting tag IDs and one counting matches, from the same FROM
        /// and WHERE parts, and passes both with the paging values to a procedure that runs them.
        /// Records come from the first result set and, when requested, the total from the second.
        /// </summary>
        public override PagingDataSet<ApplicationTag> GetApplicationTags(ApplicationTagQuery query)
        {
            using (SqlConnection conn = GetSqlConnection())
            using (SqlCommand cmd = new SqlCommand(databaseOwner + ".pribenix_NewsTags_Get", conn))
            {
                cmd.CommandType = CommandType.StoredProcedure;

                // When paging is off, no count is requested and TotalRecords becomes the number of
                // rows read.
                bool returnRecordCount = true;
				StringBuilder sqlCount = new StringBuilder("SET Transaction Isolation Level Read UNCOMMITTED select ");
				StringBuilder sqlPopulate = new StringBuilder("SET Transaction Isolation Level Read UNCOMMITTED select ");

                // Without paging only the first PageSize rows are selected; with paging a positive
                // MaxRecords caps the selection, otherwise enough rows are taken to reach the end
                // of the requested page, e.g. PageSize 20 and PageIndex 3 select TOP 60.
                if (!query.EnablePaging)
                {
                    sqlPopulate.AppendFormat(" Top {0} ", query.PageSize);
					returnRecordCount = false;
                }
                else
                {
                    if (query.MaxRecords > 0)
                    {
                        sqlPopulate.AppendFormat(" Top {0} ", query.MaxRecords);
                    }
                    else
                    {
                        sqlPopulate.AppendFormat(" Top {0} ", query.PageSize * query.PageIndex);
                    }
                }

                sqlCount.Append(" count(T.TagID) ");
                sqlPopulate.Append(" T.TagID ");

                StringBuilder tablePlusJoin = new StringBuilder();
                tablePlusJoin.AppendFormat(" from {0}.pribenix_NewsTags T ", this.databaseOwner);

                StringBuilder predicate = new StringBuilder(" WHERE 1 = 1 ");
                StringBuilder sqlOrderBy = new StringBuilder(" ORDER BY ");

                // The filter is a prefix match, so "new" becomes LIKE 'new%'; single quotes are
                // doubled so a name containing an apostrophe stays inside the string literal.
                if (!String.IsNullOrEmpty(query.TagNameFilter)) predicate.AppendFormat(" and T.TagName like '{0}%' ", query.TagNameFilter.Replace("'", "''")); 

                // Unknown sort values fall back to LastModified, the same column as the explicit
                // LastModified case.
                switch (query.SortBy)
                {
                    case ApplicationTagsSortBy.LastModified:
                        sqlOrderBy.Append(" T.LastModified ");
                        break;
                    case ApplicationTagsSortBy.ItemCount:
                        sqlOrderBy.Append(" T.ItemCount ");
                        break;
                    default:
                        sqlOrderBy.Append(" T.LastModified ");
                        break;
                }

                // Only Descending appends desc; any other SortOrder leaves SQL Server's default
                // ascending order.
                if (query.SortOrder == DalroNia.Common.SortOrder.Descending) sqlOrderBy.Append(" desc ");

                sqlCount.Append(tablePlusJoin.ToString());
                sqlCount.Append(predicate.ToString());

                sqlPopulate.Append(tablePlusJoin.ToString());
                sqlPopulate.Append(predicate.ToString());
                sqlPopulate.Append(sqlOrderBy.ToString());

                cmd.Parameters.Add("@SqlPopulate", SqlDbType.NText).Value = sqlPopulate.ToString(); 
                cmd.Parameters.Add("@sqlCount", SqlDbType.NText).Value = sqlCount.ToString(); 
                cmd.Parameters.Add("@returnRecordCount", SqlDbType.Bit).Value = returnRecordCount;
                // The procedure receives a zero-based page index, so page 1 is sent as 0, while
                // PageSize is passed unchanged.
                cmd.Parameters.Add("@PageIndex", SqlDbType.Int).Value = query.PageIndex - 1;
                cmd.Parameters.Add("@PageSize", SqlDbType.Int).Value = query.PageSize; 

				PagingDataSet<ApplicationTag> tags = new PagingDataSet<ApplicationTag>();

                conn.Open();
                using (SqlDataReader reader = cmd.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    while (reader.Read())
                    {
                        tags.Records.Add(PopulateApplicationTagFromIDataReader(reader));
                    }

                    // The count is read only when a second result set exists and has a row;
                    // otherwise TotalRecords keeps the value the new PagingDataSet started with.
                    if (returnRecordCount)
                    {
                        if (reader.NextResult() && reader.Read())
                            tags.TotalRecords = Convert.ToInt32(reader[0]);

                        // The reported total never exceeds a positive MaxRecords, e.g. 500
                        // matching tags with MaxRecords 100 give TotalRecords 100, in step with
                        // the TOP cap above.
                        if (query.MaxRecords > 0 && tags.TotalRecords > query.MaxRecords)
                            tags.TotalRecords = query.MaxRecords;
                    }
                    else
                        tags.TotalRecords = tags.Records.Count;

                    reader.Close();
                }
                conn.Close();
                tags.PageIndex = query.PageIndex;
                tags.PageSize = query.PageSize;

                return tags;
            }
        }
        #endregion

        #region ApplicationTags Impelement

        public override List<ApplicationTag> GetApplicationTagsOfItem(int itemID)
        {
            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand cmd = new SqlCommand(databaseOwner + ".pribenix_NewsTags_GetByItemID", conn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("@ItemID", SqlDbType.Int).Value = itemID;

                List<ApplicationTag> tags = new List<ApplicationTag>();

                conn.Open();
                using (SqlDataReader reader = cmd.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    while (reader.Read())
                    {
                        tags.Add(PopulateApplicationTagFromIDataReader(reader));
                    }
                    reader.Close();
                }

                conn.Close();
                return tags;
            }
        }

        public override void UpdateApplicationTagsOfItem(int itemID, List<int> tagIDs)
        {
            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand cmd = new SqlCommand(databaseOwner + ".pribenix_ItemsInNewsTags_Delete", conn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("@ItemID", SqlDbType.Int).Value = itemID;

                conn.Open();
                cmd.ExecuteNonQuery();

                cmd.CommandText = databaseOwner + ".pribenix_ItemsInNewsTags_Update"; 
                // @TagID is added only after the delete call, so the delete procedure receives
                // just @ItemID.
                cmd.Parameters.Add("@TagID", SqlDbType.Int);
				foreach (int tagID in tagIDs)
				{
					cmd.Parameters["@TagID"].Value = tagID; 
					cmd.ExecuteNonQuery();
				}
                conn.Close();
            }
        }

        public override void DeleteInApplicationTagsOfItem(int itemID)
        {
            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand cmd = new SqlCommand(databaseOwner + ".pribenix_ItemsInNewsTags_Delete", conn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("@ItemID", SqlDbType.Int).Value = itemID;

                conn.Open();
                cmd.ExecuteNonQuery();
                conn.Close();
            }
        }
        #endregion
    }
}

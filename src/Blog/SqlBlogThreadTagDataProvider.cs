/*
 * Stores and reads blog user tags, the links between tags and items, and site tags through SQL
 * Server stored procedures, with each method opening and disposing its own connection. Procedure
 * qualifies every procedure name with the owner given to the constructor. Create, update and
 * delete of a user tag share one procedure and differ only by the @Action value and the parameters
 * sent. UpdateUserTagsOfItem first calls DeleteInUserTagsOfItem and then links each tag ID one at
 * a time. GetSiteTags reads the whole matching list and pages it in memory.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using DalroNia.Application;
using DalroNia.Common;

namespace DalroNia.Blog
{
    /// <summary>
    /// 日志用户标签的 SQL Server 数据提供者（pribenix_BlogUserTags、pribenix_BlogThreadsInUserTags）
    /// </summary>
    public class SqlBlogThreadTagDataProvider : BlogThreadTagDataProvider
    {
        /// <summary>
        /// Prefixed to every procedure name by Procedure; the constructor always overwrites this
        /// starting value.
        /// </summary>
        private string databaseOwner = "dbo";
        private string connectionString = null;

        public SqlBlogThreadTagDataProvider(string databaseOwner, string connectionString)
        {
            this.databaseOwner = databaseOwner;
            this.connectionString = connectionString;
        }

        /// <summary>
        /// Builds a stored-procedure command on the given connection; for example, owner "dbo" and
        /// name "pribenix_BlogSiteTag_Delete" give "dbo.pribenix_BlogSiteTag_Delete". The caller
        /// still has to open the connection before executing.
        /// </summary>
        private SqlCommand Procedure(SqlConnection connection, string name)
        {
            SqlCommand cmd = new SqlCommand(databaseOwner + "." + name, connection);
            cmd.CommandType = CommandType.StoredProcedure;
            return cmd;
        }

        public override int CreateUserTag(UserTag userTag)
        {
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                SqlCommand cmd = Procedure(connection, "pribenix_BlogUserTag_CreateUpdateDelete");
                cmd.Parameters.Add("@Action", SqlDbType.Int).Value = (int)DataProviderAction.Create;
                // Output-only, so no ID is sent in; the procedure writes the new tag's ID here.
                cmd.Parameters.Add("@TagID", SqlDbType.Int).Direction = ParameterDirection.Output;
                cmd.Parameters.Add("@UserID", SqlDbType.Int).Value = userTag.UserID;
                cmd.Parameters.Add("@TagName", SqlDbType.NVarChar, 64).Value = userTag.TagName;
                connection.Open();
                cmd.ExecuteNonQuery();
                // Output parameters are only filled once the command has completed, so the new ID
                // is read after ExecuteNonQuery.
                return Convert.ToInt32(cmd.Parameters["@TagID"].Value);
            }
        }

        public override bool UpdateUserTag(UserTag userTag)
        {
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                SqlCommand cmd = Procedure(connection, "pribenix_BlogUserTag_CreateUpdateDelete");
                cmd.Parameters.Add("@Action", SqlDbType.Int).Value = (int)DataProviderAction.Update;
                cmd.Parameters.Add("@TagID", SqlDbType.Int).Value = userTag.TagID;
                // InputOutput sends the existing ID to the shared procedure; any value written
                // back is not read.
                cmd.Parameters["@TagID"].Direction = ParameterDirection.InputOutput;
                cmd.Parameters.Add("@UserID", SqlDbType.Int).Value = userTag.UserID;
                cmd.Parameters.Add("@TagName", SqlDbType.NVarChar, 64).Value = userTag.TagName;
                connection.Open();
                cmd.ExecuteNonQuery();
                // Returns true whenever the call does not throw; the procedure's own outcome is
                // not inspected.
                return true;
            }
        }

        public override void DeleteUserTag(int tagID)
        {
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                SqlCommand cmd = Procedure(connection, "pribenix_BlogUserTag_CreateUpdateDelete");
                cmd.Parameters.Add("@Action", SqlDbType.Int).Value = (int)DataProviderAction.Delete;
                // A delete sends only the action and the ID; no user ID or tag name is passed.
                cmd.Parameters.Add("@TagID", SqlDbType.Int).Value = tagID;
                cmd.Parameters["@TagID"].Direction = ParameterDirection.InputOutput;
                connection.Open();
                cmd.ExecuteNonQuery();
            }
        }

        public override Dictionary<string, UserTag> GetUserTags(int userID)
        {
            // Keys compare case-insensitively under the current culture, so names such as "Net"
            // and "NET" share one entry.
            Dictionary<string, UserTag> tags = new Dictionary<string, UserTag>(StringComparer.CurrentCultureIgnoreCase);
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                SqlCommand cmd = Procedure(connection, "pribenix_BlogUserTags_GetByUserID");
                cmd.Parameters.Add("@UserID", SqlDbType.Int).Value = userID;
                connection.Open();
                // CloseConnection closes the connection when the reader is disposed, ahead of the
                // outer using.
                using (SqlDataReader reader = cmd.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    while (reader.Read())
                    {
                        UserTag tag = PopulateUserTagFromIDataReader(reader);
                        // The indexer is used rather than Add, so a later row with a name that
                        // matches case-insensitively replaces the earlier one instead of throwing.
                        tags[tag.TagName] = tag;
                    }
                }
            }
            return tags;
        }

        public override List<UserTag> GetUserTagsOfItem(int itemID)
        {
            List<UserTag> tags = new List<UserTag>();
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                SqlCommand cmd = Procedure(connection, "pribenix_BlogUserTags_GetByThreadID");
                cmd.Parameters.Add("@ItemID", SqlDbType.Int).Value = itemID;
                connection.Open();
                using (SqlDataReader reader = cmd.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    while (reader.Read())
                        tags.Add(PopulateUserTagFromIDataReader(reader));
                }
            }
            return tags;
        }

        public override void UpdateUserTagsOfItem(int itemID, List<int> tagIDs)
        {
            // The old links are cleared on a separate connection before any insert, and nothing
            // wraps the two steps in a transaction. If an insert fails, the item keeps only the
            // tags inserted before the failure. An empty list leaves the item with no tags.
            DeleteInUserTagsOfItem(itemID);
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                SqlCommand cmd = Procedure(connection, "pribenix_BlogThreadsInUserTag_Update");
                cmd.Parameters.Add("@ItemID", SqlDbType.Int).Value = itemID;
                // The parameter is created once without a value and reused; only its value changes
                // on each pass of the loop.
                cmd.Parameters.Add("@TagID", SqlDbType.Int);
                connection.Open();
                foreach (int tagID in tagIDs)
                {
                    cmd.Parameters["@TagID"].Value = tagID;
                    cmd.ExecuteNonQuery();
                }
            }
        }

        public override void DeleteInUserTagsOfItem(int itemID)
        {
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                SqlCommand cmd = Procedure(connection, "pribenix_BlogThreadsInUserTag_Delete");
                cmd.Parameters.Add("@ItemID", SqlDbType.Int).Value = itemID;
                connection.Open();
                cmd.ExecuteNonQuery();
            }
        }

        public override void DeleteSiteTag(string siteTagName)
        {
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                SqlCommand cmd = Procedure(connection, "pribenix_BlogSiteTag_Delete");
                cmd.Parameters.Add("@TagName", SqlDbType.NVarChar, 64).Value = siteTagName;
                connection.Open();
                cmd.ExecuteNonQuery();
            }
        }

        public override PagingDataSet<SiteTag> GetSiteTags(SiteTagQuery query)
        {
            List<SiteTag> tags = new List<SiteTag>();
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                SqlCommand cmd = Procedure(connection, "pribenix_BlogSiteTags_Get");
                // A null filter is sent as an empty string.
                cmd.Parameters.Add("@TagNameFilter", SqlDbType.NVarChar, 64).Value = query.TagNameFilter ?? string.Empty;
                // The bit is true only for UserCount; every other sort order is sent as false.
                cmd.Parameters.Add("@SortByUserCount", SqlDbType.Bit).Value = query.SortBy == SiteTagsSortBy.UserCount;
                connection.Open();
                using (SqlDataReader reader = cmd.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    while (reader.Read())
                        tags.Add(PopulateSiteTagFromIDataReader(reader));
                }
            }
            PagingDataSet<SiteTag> result = new PagingDataSet<SiteTag>();
            result.TotalRecords = tags.Count;
            // Without paging, the whole list is one page: PageSize becomes the row count and
            // PageIndex becomes 1.
            result.PageSize = query.EnablePaging ? query.PageSize : tags.Count;
            result.PageIndex = query.EnablePaging ? query.PageIndex : 1;
            // PageIndex is 1-based. With 25 tags and PageSize 10, page 3 starts at min(25, 20) =
            // 20 and takes max(0, min(10, 5)) = 5 rows. Page 4 starts at 25 and takes 0 rows,
            // giving an empty page. A PageIndex below 1 gives a negative start, which GetRange
            // rejects with an exception.
            result.Records = query.EnablePaging ? tags.GetRange(Math.Min(tags.Count, (query.PageIndex - 1) * query.PageSize), Math.Max(0, Math.Min(query.PageSize, tags.Count - (query.PageIndex - 1) * query.PageSize))) : tags;
            return result;
        }
    }
}

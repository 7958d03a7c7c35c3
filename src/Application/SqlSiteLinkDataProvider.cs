/*
 * SQL Server implementation of SiteLinkDataProvider for link categories and links. Each method
 * builds a new connection from the stored connection string, calls a stored procedure whose name
 * is prefixed with the database owner, and either runs it as a non-query or maps its rows with
 * LinkDataProvider's populate helpers. Create, update and delete share one procedure per entity,
 * chosen by the @Action value. On insert, the generated ID comes back through an output parameter
 * and is written onto the object that was passed in. The only state is the owner prefix and the
 * connection string, which must be set before any call.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data;
using DalroNia.Common;

namespace DalroNia.Application
{
	public class SqlSiteLinkDataProvider: SiteLinkDataProvider
    {
        /// <summary>
        /// Schema prefix joined to every procedure name; the "dbo" default is always replaced by
        /// the constructor argument.
        /// </summary>
        private string databaseOwner = "dbo";
        private string connectionString = null;

        public SqlSiteLinkDataProvider(string databaseOwner, string connectionString)
        {
            this.connectionString = connectionString;
            this.databaseOwner = databaseOwner;
            
        }

         /// <summary>
         /// Returns an unopened connection; the SqlConnection constructor checks the string's
         /// format, and any failure is rethrown as a PRIBENIXException with a fixed message,
         /// dropping the original exception; callers open it and dispose it through using.
         /// </summary>
         private SqlConnection GetSqlConnection()
        {
            try
            {
                return new SqlConnection(this.ConnectionString);
            }
            catch
            {
                throw new PRIBENIXException(ExceptionType.None, "SQL Connection String is invalid.");
            }
        }

        /// <summary>
        /// A change affects only later calls, since each method creates its own connection.
        /// </summary>
        public string ConnectionString
        {
            get { return this.connectionString; }
            set { this.connectionString = value; }
        }

        /// <summary>
        /// Sends the category to the shared create/update/delete procedure with the given action;
        /// the name, description and display order are sent for every action.
        /// </summary>
        public override void CreateUpdateLinkCategory(LinkCategory category, DataProviderAction action)
        {
            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand cmd = new SqlCommand(this.databaseOwner + ".pribenix_SiteLinkCategory_CreateUpdateDelete", conn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("@Action", SqlDbType.Int).Value = (int)action;

                // For an insert the ID is an output the procedure fills; for other actions the
                // existing category's ID identifies the row.
                if (action == DataProviderAction.Insert)
                    cmd.Parameters.Add("@CategoryID", SqlDbType.Int).Direction = ParameterDirection.Output;
                else
                    cmd.Parameters.Add("@CategoryID", SqlDbType.Int).Value = category.CategoryID;
                
                cmd.Parameters.Add("@CategoryName", SqlDbType.NVarChar, 256).Value = category.CategoryName;
                cmd.Parameters.Add("@Description", SqlDbType.NVarChar, 1024).Value = category.Description;
                cmd.Parameters.Add("@DisplayOrder", SqlDbType.Int).Value = category.DisplayOrder;
                
                conn.Open();
                // Output parameter values can only be read after the command has run, which is why
                // the ID is copied back below.
                cmd.ExecuteNonQuery();
                conn.Close();

                if (action == DataProviderAction.Insert)
                {
                    // For example, an insert whose procedure sets @CategoryID to 17 leaves
                    // category.CategoryID as 17; a DBNull output would make this cast throw.
                    category.CategoryID = (int)cmd.Parameters["@CategoryID"].Value;
                }
            }
        }

        /// <summary>
        /// Reuses the shared procedure with the Delete action, sending only the action and the
        /// category ID.
        /// </summary>
        public override void DeleteLinkCategory(int categoryID)
        {
            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand cmd = new SqlCommand(this.databaseOwner + ".pribenix_SiteLinkCategory_CreateUpdateDelete", conn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("@Action", SqlDbType.Int).Value = (int)DataProviderAction.Delete;
                cmd.Parameters.Add("@CategoryID", SqlDbType.Int).Value = categoryID;
                
                conn.Open();
                cmd.ExecuteNonQuery();
                conn.Close();
            }
        }

        /// <summary>
        /// Returns null when the procedure yields no row; only the first row is mapped.
        /// </summary>
        public override LinkCategory GetLinkCategory(int categoryID)
        {
            LinkCategory category = null;

            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand cmd = new SqlCommand(this.databaseOwner + ".pribenix_SiteLinkCategory_Get", conn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("@CategoryID", SqlDbType.Int).Value = categoryID;
                conn.Open();

                // With CloseConnection, disposing the reader also closes the connection, so the
                // later Close finds it already closed, which SqlConnection allows.
                using (IDataReader dr = cmd.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    if (dr.Read())
                    {
                        category = LinkDataProvider.PopulateLinkCategoryFromIReader(dr, false);
                    }

                    dr.Close();
                }

                conn.Close();
            }

            return category;
        }

        /// <summary>
        /// Every row the procedure returns becomes a category; with no rows the result is an empty
        /// list, not null.
        /// </summary>
        public override List<LinkCategory> GetLinkCategories(int ownerID)
        {
            List<LinkCategory> categories = new List<LinkCategory>();

            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand cmd = new SqlCommand(this.databaseOwner + ".pribenix_SiteLinkCategories_Get", conn);
                cmd.CommandType = CommandType.StoredProcedure;
                conn.Open();

                using (IDataReader dr = cmd.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    while (dr.Read())
                    {
                        categories.Add(LinkDataProvider.PopulateLinkCategoryFromIReader(dr, false));
                    }
                    dr.Close();
                }

                conn.Close();
            }

            return categories;           
        }

        public override void CreateUpdateLink(Link link, DataProviderAction action)
        {
            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand cmd = new SqlCommand(this.databaseOwner + ".pribenix_SiteLink_CreateUpdateDelete", conn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("@Action", SqlDbType.Int).Value = (int)action;

                if (action == DataProviderAction.Insert)
                {
                    cmd.Parameters.Add("@LinkID", SqlDbType.Int).Direction = ParameterDirection.Output;
                }
                else
                {
                    cmd.Parameters.Add("@LinkID", SqlDbType.Int).Value = link.LinkID;
                }

                cmd.Parameters.Add("@CategoryID", SqlDbType.Int).Value = link.CategoryID;
                cmd.Parameters.Add("@Title", SqlDbType.NVarChar, 256).Value = link.Title;
                cmd.Parameters.Add("@ImageUrl", SqlDbType.NVarChar, 256).Value = link.ImageUrl;
                cmd.Parameters.Add("@LinkTitle", SqlDbType.NVarChar, 256).Value = link.LinkTitle;
                cmd.Parameters.Add("@LinkHref", SqlDbType.NVarChar, 256).Value = link.LinkHref;
                // The link type is sent as a SmallInt, so it must fit in 16 bits.
                cmd.Parameters.Add("@LinkType", SqlDbType.SmallInt).Value = link.LinkType;
                cmd.Parameters.Add("@IsEnabled", SqlDbType.Bit).Value = link.IsEnabled;
                cmd.Parameters.Add("@DisplayOrder", SqlDbType.Int).Value = link.DisplayOrder;

                conn.Open();
                cmd.ExecuteNonQuery();
                conn.Close();

                if (action == DataProviderAction.Insert)
                {
                    // Copies the generated ID onto the link, as for categories; this needs the
                    // procedure to set @LinkID.
                    link.LinkID = (int)cmd.Parameters["@LinkID"].Value;
                    link.DisplayOrder = (int)cmd.Parameters["@DisplayOrder"].Value;
                }
            }
        }
        
        public override void DeleteLink(int linkID)
        {
            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand cmd = new SqlCommand(this.databaseOwner + ".pribenix_SiteLink_CreateUpdateDelete", conn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("@Action", SqlDbType.Int).Value = (int)DataProviderAction.Delete;
                cmd.Parameters.Add("@LinkID", SqlDbType.Int).Value = linkID;
                cmd.Parameters.Add("@DisplayOrder", SqlDbType.Int);

                conn.Open();
                cmd.ExecuteNonQuery();
                conn.Close();
            }
        }

        /// <summary>
        /// Removes all links of one category in a single procedure call; it does not touch the
        /// category row, which DeleteLinkCategory handles.
        /// </summary>
        public override void DeleteLinksByCategoryID(int categoryID)
        {
            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand cmd = new SqlCommand(this.databaseOwner + ".pribenix_SiteLinks_DeleteByCategoryID", conn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("@CategoryID", SqlDbType.Int).Value = categoryID;

                conn.Open();
                cmd.ExecuteNonQuery();
                conn.Close();
            }
        }

        /// <summary>
        /// Returns null when no link matches; only the first row is mapped.
        /// </summary>
        public override Link GetLink(int linkID)
        {
            Link link = null;

            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand cmd = new SqlCommand(this.databaseOwner + ".pribenix_SiteLink_Get", conn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("@LinkID", SqlDbType.Int).Value = linkID;
                conn.Open();
                
                using (IDataReader dr = cmd.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    if (dr.Read())
                    {
                        link = LinkDataProvider.PopulateLinkFromIReader(dr, false);
                    }

                    dr.Close();
                }

                conn.Close();
            }

            return link;
        }

        /// <summary>
        /// Each filter is sent only when it is set, so an unset filter adds no parameter at all to
        /// the call.
        /// </summary>
        public override List<Link> GetLinks(LinkQuery query)
        {
            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand cmd = new SqlCommand(this.databaseOwner + ".pribenix_SiteLinks_Get", conn);
                cmd.CommandType = CommandType.StoredProcedure;

                // A CategoryID of 0 or less means no category filter; for example, 5 sends
                // @CategoryID = 5, while 0 sends nothing.
                if (query.CategoryID > 0)
                {
                    cmd.Parameters.Add("@CategoryID", SqlDbType.Int).Value = query.CategoryID;
                }

                // LinkType and IsEnabled are nullable, and null means the filter is left out;
                // LinkType is sent here as Int, not SmallInt.
                if (query.LinkType != null)
                {
                    cmd.Parameters.Add("@LinkType", SqlDbType.Int).Value = query.LinkType.Value;
                }

                if (query.IsEnabled != null)
                {
                    cmd.Parameters.Add("@IsEnabled", SqlDbType.Bit).Value = query.IsEnabled.Value;
                }


                List<Link> links = new List<Link>();

                conn.Open();

                using (IDataReader dr = cmd.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    while (dr.Read())
                    {
                        links.Add(LinkDataProvider.PopulateLinkFromIReader(dr, false));
                    }
                    dr.Close();
                }
                // The command is disposed explicitly, while the connection is closed here and
                // disposed again when the using block ends.
                cmd.Dispose();
                conn.Close();
                return links;
            }
        }

        
    }
}

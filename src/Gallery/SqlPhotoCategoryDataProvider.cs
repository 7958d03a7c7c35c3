/*
 * Stores and loads photo user categories in SQL Server through stored procedures named with the
 * configured database owner as prefix, for example dbo.pribenix_PhotoUserCategory_Get. Each method
 * opens its own connection from GetSqlConnection inside a using block, so the connection is
 * disposed even when a command throws. Create, update and delete call one procedure and are told
 * apart by the @Action parameter. Reads map rows with the base class's
 * PopulatePhotoUserCategoryFromIDataReader.
 */
using System;
using System.Collections.Generic;
using System.Configuration.Provider;
using System.Data;
using System.Data.SqlClient;
using System.Web;

using DalroNia.Common;
using DalroNia.Application;

namespace DalroNia.Gallery
{
    public class SqlPhotoCategoryDataProvider : PhotoCategoryDataProvider
    {
        #region Private fields

        /// <summary>
        /// The dbo initializer is always replaced by the constructor argument, including a null
        /// one.
        /// </summary>
        private string databaseOwner = "dbo";
        private string connectionString = null;
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="databaseOwner"></param>
        /// <param name="connectionString"></param>
        public SqlPhotoCategoryDataProvider(string databaseOwner, string connectionString)
        {
            this.connectionString = connectionString;
            this.databaseOwner = databaseOwner;
        }
        #endregion

        #region Override Methods
        /// <summary>
        /// Insert, Updates a photo category
        /// </summary>
        /// <param name="userCategory"></param>
        /// <param name="action"></param>
        public override void CreateUpdateUserCategory(UserCategory userCategory, DataProviderAction action)
        {
            using (SqlConnection cn = GetSqlConnection())
            {
                // The same procedure is called for create, update and delete, with the action sent
                // as its integer value in @Action.
                SqlCommand cmd = new SqlCommand(databaseOwner + ".pribenix_PhotoUserCategory_CreateUpdateDelete", cn);
                cmd.CommandType = System.Data.CommandType.StoredProcedure;

                if (action == DataProviderAction.Create)
                {
                    // On create, @CategoryID is an output parameter so the database can return the
                    // new key; for updates it carries the existing ID as input.
                    SqlParameter sqlParameter = cmd.Parameters.Add("@CategoryID", System.Data.SqlDbType.Int);
                    sqlParameter.Direction = ParameterDirection.Output;
                }
                else
                {
                    cmd.Parameters.Add("@CategoryID", System.Data.SqlDbType.Int).Value = userCategory.CategoryID;
                }

                //	Set the parameters
                cmd.Parameters.Add("@Action", System.Data.SqlDbType.Int).Value = (int)action;
                cmd.Parameters.Add("@UserID", System.Data.SqlDbType.Int).Value = userCategory.UserID;
                // The two text parameters are declared as NVarChar of 128 and 512 characters.
                cmd.Parameters.Add("@CategoryName", System.Data.SqlDbType.NVarChar, 128).Value = userCategory.CategoryName;
                cmd.Parameters.Add("@Description", System.Data.SqlDbType.NVarChar, 512).Value = userCategory.Description;
                cmd.Parameters.Add("@DisplayOrder", System.Data.SqlDbType.Int).Value = userCategory.DisplayOrder;
                cmd.Parameters.Add("@FeatureItemID", System.Data.SqlDbType.Int).Value = userCategory.FeaturedItemID;

                //	Execute the command
                cn.Open();
                // Output parameter values are readable once ExecuteNonQuery returns, so reading
                // @CategoryID after Close still works.
                cmd.ExecuteNonQuery();
                cn.Close();
               
                if(action == DataProviderAction.Create)
                {
                  try
                  {
                    // Writes the new key back onto the caller's object. If the output is DBNull or
                    // not convertible, the exception is swallowed and CategoryID keeps its
                    // previous value.
                    userCategory.CategoryID = Convert.ToInt32(cmd.Parameters["@CategoryID"].Value);
                  }
                  catch {}
                }
            }
        }


        /// <summary>
        /// Deletes a UserCategory from the database
        /// </summary>
        /// <param name="categoryID"></param>
        public override void DeleteUserCategory(int categoryID)
        {
            using (SqlConnection cn = GetSqlConnection())
            {
                // Sends only the delete action and the ID to the shared procedure.
                SqlCommand cmd = new SqlCommand(databaseOwner + ".pribenix_PhotoUserCategory_CreateUpdateDelete", cn);
                cmd.CommandType = System.Data.CommandType.StoredProcedure;

                //	Set the parameters
                cmd.Parameters.Add("@Action", System.Data.SqlDbType.Int).Value = (int)DataProviderAction.Delete;
                cmd.Parameters.Add("@CategoryID", System.Data.SqlDbType.Int).Value = categoryID;

                //	Execute the command
                cn.Open();
                cmd.ExecuteNonQuery();
                cn.Close();
            }
        }

        /// <summary>
        /// Gets a UserCategory object
        /// </summary>
        /// <param name="categoryID"></param>
        /// <returns></returns>
        public override UserCategory GetUserCategory(int categoryID)
        {
            using (SqlConnection cn = GetSqlConnection())
            {
                //	Create the command object, passing in the stored procedure name
                //	and the connection object.
                SqlCommand cmd = new SqlCommand(databaseOwner + ".pribenix_PhotoUserCategory_Get", cn);
                cmd.CommandType = System.Data.CommandType.StoredProcedure;

                //	Set the parameters
                cmd.Parameters.Add("@CategoryID", System.Data.SqlDbType.Int).Value = categoryID;

                UserCategory item = null;

                //	Execute the command
                cn.Open();
                // SingleRow asks for at most one row, and CloseConnection closes the connection
                // when the reader closes, so the later cn.Close finds it already closed.
                SqlDataReader dr = cmd.ExecuteReader(CommandBehavior.SingleRow | CommandBehavior.CloseConnection);
                // No matching row leaves item null, which is what callers receive for an unknown
                // ID.
                if (dr.Read())
                {
                  item = PopulatePhotoUserCategoryFromIDataReader(dr);
                }
                dr.Close();
                cn.Close();															//	Close the connection

                return item;
            }
        }

        /// <summary>
        /// Gets a collection of photo categories
        /// </summary>
        /// <returns></returns>

        public override List<UserCategory> GetUserCategories(int userID)
        {
            using (SqlConnection cn = GetSqlConnection())
            {
                //	Create the command object, passing in the stored procedure
                //	name and connection object.

                SqlCommand cmd = new SqlCommand(databaseOwner + ".pribenix_PhotoUserCategories_Get", cn);
                cmd.CommandType = System.Data.CommandType.StoredProcedure;

                //	Set the parameters
                cmd.Parameters.Add("@UserID", System.Data.SqlDbType.Int).Value = userID;

                //Create new collection object
                List<UserCategory> userCategoryCollection = new List<UserCategory>();

                //	Execute the command
                cn.Open();

                // Rows are mapped in the order the procedure returns them.
                SqlDataReader dr = cmd.ExecuteReader(CommandBehavior.CloseConnection);
                while (dr.Read())
                {
                    userCategoryCollection.Add(PopulatePhotoUserCategoryFromIDataReader(dr));
                }
                dr.Close();
                cn.Close();         //	Close the connection

                // An empty list, never null, comes back when the user has no categories.
                return userCategoryCollection;
            }
        }

        #endregion


        #region Private Methods

        private SqlConnection GetSqlConnection()
        {
            try
            {
                // The SqlConnection constructor rejects a malformed connection string, and that
                // failure is rethrown as a PRIBENIXException with a generic message; a null string
                // passes here and fails only at Open.
                return new SqlConnection(ConnectionString);
            }
            catch
            {
                throw new PRIBENIXException(ExceptionType.StandardError, "SQL Connection String is invalid.");
            }
        }

        #endregion

        #region Public properties
        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        public string ConnectionString
        {
            get { return connectionString; }
            set { connectionString = value; }
        }
        #endregion
    }
}

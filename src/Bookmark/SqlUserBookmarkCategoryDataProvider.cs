/*
 * Stores and reads a user's bookmark categories in SQL Server through stored procedures whose
 * names are prefixed with the database owner. Create, update and delete share one procedure told
 * apart by an @Action parameter. Reads use a single-row procedure and a per-user procedure, and
 * rows are mapped with PopulateUserCategoryFromIDataReader. Each call builds its own connection
 * from the connection string and disposes of it when its using block ends.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

using DalroNia.Common;
using DalroNia.Application;

namespace DalroNia.Bookmark
{
	public sealed class SqlUserBookmarkCategoryDataProvider: UserBookmarkCategoryDataProvider
	{
		#region Private Declarations
        private string databaseOwner = "dbo";
		private string connectionString = null;
		#endregion

		#region Constructors

        /// <summary>
        /// Both values are stored as given, without checks. The owner becomes the prefix of every
        /// procedure name, for example dbo.pribenix_UserBookmarkCategory_Get.
        /// </summary>
        public SqlUserBookmarkCategoryDataProvider(string databaseOwner, string connectionString)
        {
            this.connectionString = connectionString;
            this.databaseOwner = databaseOwner;
        }

		#endregion

		#region Override Methods

        public override void CreateUpdateUserCategory(UserCategory userCategory, DataProviderAction action)
        {
            using (SqlConnection con = GetSqlConnection())
            {
                SqlCommand cmd = new SqlCommand(databaseOwner + ".pribenix_UserBookmarkCategory_CreateUpdateDelete", con);
                cmd.CommandType = CommandType.StoredProcedure;

                // On create the ID is an output parameter that the procedure fills; on update the
                // existing ID is sent as input.
                if (action == DataProviderAction.Create)
                {
                    cmd.Parameters.Add("@CategoryID", SqlDbType.Int).Direction = ParameterDirection.Output;
                }
                else
                {
                    cmd.Parameters.Add("@CategoryID", SqlDbType.Int).Value = userCategory.CategoryID;
                }

                // The enum's integer value tells the shared procedure which operation to run.
                cmd.Parameters.Add("@Action", SqlDbType.Int).Value = (int)action;
                cmd.Parameters.Add("@UserID", SqlDbType.Int).Value = userCategory.UserID;
                cmd.Parameters.Add("@CategoryName", SqlDbType.NVarChar, 128).Value = userCategory.CategoryName;
                cmd.Parameters.Add("@Description", SqlDbType.NVarChar, 512).Value = userCategory.Description;
                cmd.Parameters.Add("@DisplayOrder", SqlDbType.Int).Value = userCategory.DisplayOrder;
                cmd.Parameters.Add("@ItemCount", SqlDbType.Int).Value = userCategory.ItemCount;

                con.Open();
                cmd.ExecuteNonQuery();
                con.Close();

                // After the call the generated ID is copied back onto the caller's object, so it
                // can be used as soon as this method returns.
                if (action == DataProviderAction.Create)
                {
                    // If the output value is DBNull or cannot be converted, the exception is
                    // swallowed and CategoryID keeps its earlier value.
                    try
                    {
                        userCategory.CategoryID = Convert.ToInt32(cmd.Parameters["@CategoryID"].Value);
                    }
                    catch
                    { }
                }
            }
        }

        public override void DeleteUserCategory(int categoryID)
        {
            using (SqlConnection con = GetSqlConnection())
            {
                SqlCommand cmd = new SqlCommand(databaseOwner + ".pribenix_UserBookmarkCategory_CreateUpdateDelete", con);
                cmd.CommandType = CommandType.StoredProcedure;

                // Only the action and the ID are sent; the shared procedure's other parameters are
                // left out.
                cmd.Parameters.Add("@Action", SqlDbType.Int).Value = (int)DataProviderAction.Delete;
                cmd.Parameters.Add("@CategoryID", SqlDbType.Int).Value = categoryID;

                con.Open();
                cmd.ExecuteNonQuery();
                con.Close();
            }
        }

        public override UserCategory GetUserCategory(int categoryID)
        {
            UserCategory result = null;

            using (SqlConnection con = GetSqlConnection())
            {
                SqlCommand cmd = new SqlCommand(databaseOwner + ".pribenix_UserBookmarkCategory_Get", con);
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.Parameters.Add("@CategoryID", SqlDbType.Int).Value = categoryID;

                con.Open();
                // CloseConnection closes the connection together with the reader, and SingleRow
                // asks for at most one row; result stays null when no row comes back.
                using (SqlDataReader dr = cmd.ExecuteReader(CommandBehavior.CloseConnection | CommandBehavior.SingleRow))
                {
                    if (dr.Read())
                    {
                        result = PopulateUserCategoryFromIDataReader(dr);
                    }
                    dr.Close();
                }
                con.Close();
            }

            return result;
        }

        public override List<UserCategory> GetUserCategories(int userID)
        {
            // A user with no categories gets an empty list, not null.
            List<UserCategory> result = new List<UserCategory>();

            using (SqlConnection con = GetSqlConnection())
            {
                SqlCommand cmd = new SqlCommand(databaseOwner + ".pribenix_UserBookmarkCategories_Get", con);
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.Parameters.Add("@UserID", SqlDbType.Int).Value = userID;

                con.Open();
                using (SqlDataReader dr = cmd.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    while (dr.Read())
                    {
                        result.Add(PopulateUserCategoryFromIDataReader(dr));
                    }
                    dr.Close();
                }
                con.Close();
            }

            return result;
        }

		#endregion

		#region Private Methods

        /// <summary>
        /// A failure while building the connection, such as a malformed string, is rethrown as
        /// PRIBENIXException. The connection is not opened here, so errors on open appear at the
        /// callers' Open calls.
        /// </summary>
        private SqlConnection GetSqlConnection()
        {
            try
            {
                return new SqlConnection(ConnectionString);
            }
            catch
            {
                throw new PRIBENIXException(ExceptionType.SqlConnectionString, "SQL Connection String is invalid.");
            }
        }


		#endregion

		#region Properties

        public string ConnectionString
        {
            get { return connectionString; }
            set { connectionString = value; }
        }

		#endregion

	}
}

/*
 * Stores and reads a user's file categories in SQL Server through stored procedures whose names
 * carry the configured schema owner as a prefix. Each public method gets a fresh connection from
 * GetSqlConnection, uses it for one command and disposes it with a using block, so no connection
 * is shared between calls. Create, update and delete go through one procedure chosen by the
 * @Action value. The two read methods map rows with PopulateUserCategoryFromIDataReader.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using DalroNia.Application;
using DalroNia.Common;
using DalroNia.Configuration;

namespace DalroNia.File
{
    /// <summary>
    /// SqlFileCategoryDataProvider
    /// </summary>
   public sealed class SqlFileCategoryDataProvider: FileCategoryDataProvider
   {
        /// <summary>
        /// Schema owner put in front of each procedure name; the constructor always replaces this
        /// default, so with owner "dbo" the read procedure is "dbo.pribenix_FileUserCategory_Get".
        /// </summary>
        private String databaseOwner = "dbo";
        private String connectionString = null;

        /// <summary>
        /// Initializes a new instance of the SqlFileCategoryDataProvider class.
        /// </summary>
        /// <param name="databaseOwner"></param>
        /// <param name="connectionString"></param>
        public SqlFileCategoryDataProvider(String databaseOwner, String connectionString)
        {
            this.connectionString = connectionString;
            this.databaseOwner = databaseOwner;
        }

        /// <summary>
        /// Creates or updates a user category.
        /// </summary>
        /// <param name="userCategory"></param>
        /// <param name="action"></param>
      public override void CreateUpdateUserCategory(UserCategory userCategory, DataProviderAction action)
      {
          using (SqlConnection conn = GetSqlConnection())
          {
              // Create and update share this procedure; @Action carries the integer value of the
              // action enum to tell it which one to run.
              SqlCommand comm = new SqlCommand(databaseOwner + ".pribenix_FileUserCategory_CreateUpdateDelete", conn);
              comm.CommandType = CommandType.StoredProcedure;
              if (action == DataProviderAction.Create)
              {
                  // On create the ID is not known yet, so @CategoryID is an output the procedure
                  // fills; on update it carries the existing ID as input.
                  comm.Parameters.Add("@CategoryID", SqlDbType.Int).Direction = ParameterDirection.Output;
              }
              else
              {
                  comm.Parameters.Add("@CategoryID", SqlDbType.Int).Value = userCategory.CategoryID;
              }
              comm.Parameters.Add("@Action", SqlDbType.Int).Value = (Int32)action;
              comm.Parameters.Add("@UserID", SqlDbType.Int).Value = userCategory.UserID;
              comm.Parameters.Add("@CategoryName", SqlDbType.NVarChar, 128).Value = userCategory.CategoryName;
              comm.Parameters.Add("@Description", SqlDbType.NVarChar, 512).Value = userCategory.Description;
              comm.Parameters.Add("@DisplayOrder", SqlDbType.Int).Value = userCategory.DisplayOrder;

              conn.Open();
              comm.ExecuteNonQuery();
              conn.Close();

              // Output values can only be read after the command has run, so the new ID is copied
              // back here; if it cannot be converted, for example when it is DBNull, the exception
              // is swallowed and CategoryID keeps its previous value.
              if (action == DataProviderAction.Create)
              {
                  // Update created userCategory.CategoryID 
                  try
                  {
                      userCategory.CategoryID = Convert.ToInt32(comm.Parameters["@CategoryID"].Value);
                  }
                  catch { }
              }
          }
      }

      /// <summary>
      /// Deletes a user category.
      /// </summary>
      /// <param name="categoryID"></param>
      public override void DeleteUserCategory(Int32 categoryID)
      {
          using (SqlConnection conn = GetSqlConnection())
          {
              SqlCommand comm = new SqlCommand(databaseOwner + ".pribenix_FileUserCategory_CreateUpdateDelete", conn);
              comm.CommandType = CommandType.StoredProcedure;
              // Delete reuses the create/update procedure but sends only @Action and @CategoryID;
              // the user, name, description and order parameters are not added.
              comm.Parameters.Add("@Action", SqlDbType.Int).Value = (Int32)DataProviderAction.Delete;
              comm.Parameters.Add("@CategoryID", SqlDbType.Int).Value = categoryID;
              conn.Open();
              comm.ExecuteNonQuery();
              conn.Close();
          }
      }

      /// <summary>
      /// Gets the specific user category base on category ID.
      /// </summary>
      /// <param name="categoryID"></param>
      /// <returns></returns>
      public override UserCategory GetUserCategory(Int32 categoryID)
      {
          using (SqlConnection conn = GetSqlConnection())
          {
              SqlCommand comm = new SqlCommand(databaseOwner + ".pribenix_FileUserCategory_Get", conn);
              comm.CommandType = CommandType.StoredProcedure;
              comm.Parameters.Add("@CategoryID", SqlDbType.Int).Value = categoryID;

              // Stays null when no row matches, so an unknown ID gives null rather than an
              // exception.
              UserCategory userCategory = null;
              conn.Open();
              // SingleRow tells the provider one row is expected; CloseConnection closes the
              // connection together with the reader.
              using (SqlDataReader reader = comm.ExecuteReader(CommandBehavior.SingleRow | CommandBehavior.CloseConnection))
              {
                  if (reader.Read())
                  {
                      userCategory = PopulateUserCategoryFromIDataReader(reader);
                  }
                  reader.Close();
              }
              conn.Close();
              return userCategory;
          }
      }

      /// <summary>
      /// Gets all the user categories.
      /// </summary>
      /// <param name="userID"></param>
      /// <returns></returns>
      public override List<UserCategory> GetUserCategories(Int32 userID)
      {
          using (SqlConnection conn = GetSqlConnection())
          {
              SqlCommand comm = new SqlCommand(databaseOwner + ".pribenix_FileUserCategories_Get", conn);
              comm.CommandType = CommandType.StoredProcedure;
              comm.Parameters.Add("@UserID", SqlDbType.Int).Value = userID;

              // Starts empty and is returned even when the user has no categories, so the result
              // is never null.
              List<UserCategory> userCategories = new List<UserCategory>();
              conn.Open();
              using (SqlDataReader reader = comm.ExecuteReader(CommandBehavior.CloseConnection))
              {
                  while (reader.Read())
                  {
                      userCategories.Add(PopulateUserCategoryFromIDataReader(reader));
                  }
                  reader.Close();
              }
              conn.Close();

              return userCategories;
          }
      }

      /// <summary>
      /// Private method to get the SQL connection instance.
      /// </summary>
      /// <returns></returns>
      private SqlConnection GetSqlConnection()
      {
          // A malformed string makes the SqlConnection constructor throw; that exception is
          // replaced by a PRIBENIXException of type DataProvider, so callers see one kind of
          // data-provider error.
          try
          {
              return new SqlConnection(ConnectionString);
          }
          catch
          {
              throw new PRIBENIXException(ExceptionType.DataProvider, "SQL Connection String is invalid.");
          }
      }

      /// <summary>
      /// Gets or sets the file's SQL connection string .
      /// </summary>
      public String ConnectionString
      {
          // GetSqlConnection reads this on every call, so a new value affects only connections
          // created afterwards.
          get { return connectionString; }
          set { connectionString = value; }
      }
   }
}

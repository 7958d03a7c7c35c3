/*
 * Persists site categories in SQL Server through stored procedures named with the databaseOwner
 * prefix, with each data method opening its own connection from GetSqlConnection. One shared
 * procedure creates, updates or deletes a category according to an @Action code, and separate
 * procedures handle merging, moving, setting depth and listing. The two list methods build each
 * row through PopulateSiteCategoryFromIDataReader and report the procedure's @MaxDepth output,
 * which they read only after the reader has been closed.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using DalroNia.Common;
using DalroNia.Utils;

namespace DalroNia.Application
{
    /// <summary>
    /// 分类的数据提供类
    /// </summary>
    public class SqlSiteCategoryDataProvider : SiteCategoryDataProvider
    {
        /// <summary>
        /// Schema prefix for every procedure name, replaced by the constructor's argument.
        /// </summary>
        private string databaseOwner = "dbo";
        /// <summary>
        /// Read by GetSqlConnection on every call, so changes through ConnectionString apply to
        /// later connections only.
        /// </summary>
        private string connectionString = null;
        public SqlSiteCategoryDataProvider(string databaseOwner, string connectionString)
        {
            this.connectionString = connectionString;
            this.databaseOwner = databaseOwner;
        }

        /// <summary>
        /// Wraps only the constructor, so a malformed connection string becomes a
        /// PRIBENIXException, while connection failures appear unwrapped at Open.
        /// </summary>
        private SqlConnection GetSqlConnection()
        {
            try
            {
                return new SqlConnection(ConnectionString);
            }
            catch
            {
                throw new PRIBENIXException(
                            ExceptionType.CommonError,
                            "SQL Connection String is invalid."
                        );
            }
        }

        /// <summary>
        /// 当前应用程序域数据库连接字符串
        /// </summary>
        public string ConnectionString
        {
            get { return connectionString; }
            set { connectionString = value; }
        }


        #region SiteCategory 分类操作

        /// <summary>
        /// 创建或更新分类
        /// </summary>
        public override SiteCategory CreateUpdate(SiteCategory siteCategory, DalroNia.Common.DataProviderAction action)
        {
            using (SqlConnection myConnection = GetSqlConnection())
            {
                SqlCommand myCommand = new SqlCommand(databaseOwner + ".pribenix_SiteCategory_CreateUpdateDelete", myConnection);
                myCommand.CommandType = CommandType.StoredProcedure;
                myCommand.Parameters.Add("@Action", SqlDbType.Int).Value = (int)action;

                // On Create the ID comes back as an output parameter and ParentID is sent. On
                // Update the existing ID and ItemCount are sent instead. Any other action value
                // adds neither set.
                if (action == DataProviderAction.Create)
                {
                    myCommand.Parameters.Add("@CategoryID", SqlDbType.Int).Direction = ParameterDirection.Output;
                    myCommand.Parameters.Add("@ParentID", SqlDbType.Int).Value = siteCategory.ParentID;
                }
                else if (action == DataProviderAction.Update)
                {
                    myCommand.Parameters.Add("@CategoryID", SqlDbType.Int).Value = siteCategory.CategoryID;
                    myCommand.Parameters.Add("@ItemCount", SqlDbType.Int).Value = siteCategory.ItemCount;
                }

                myCommand.Parameters.Add("@ApplicationID", SqlDbType.Int).Value = siteCategory.ApplicationID;
                myCommand.Parameters.Add("@CategoryName", SqlDbType.NVarChar, 128).Value = siteCategory.CategoryName;
                myCommand.Parameters.Add("@Description", SqlDbType.NVarChar, 512).Value = siteCategory.Description;
                myCommand.Parameters.Add("@DisplayOrder", SqlDbType.Int).Value = siteCategory.DisplayOrder;
                SerializerData data = siteCategory.GetSerializerData();
                myCommand.Parameters.Add("@PropertyNames", SqlDbType.NText).Value = data.Keys;
                myCommand.Parameters.Add("@PropertyValues", SqlDbType.NText).Value = data.Values;

                myConnection.Open();
                myCommand.ExecuteNonQuery();
                // Disposing the command leaves its Parameters collection readable, so the output
                // ID can still be taken below.
                myCommand.Dispose();
                myConnection.Close();

                if (action == DataProviderAction.Create)
                {
                    // The generated ID is written onto the passed object, which is also the return
                    // value, so callers may use either.
                    siteCategory.CategoryID = Convert.ToInt32(myCommand.Parameters["@CategoryID"].Value);
                }

                return siteCategory;
            }
        }

        /// <summary>
        /// 删除分类
        /// </summary>
        public override void Delete(int categoryID, List<int> allChildCategoryIDs)
        {
            using (SqlConnection myConnection = GetSqlConnection())
            {
                SqlCommand myCommand = new SqlCommand(databaseOwner + ".pribenix_SiteCategory_CreateUpdateDelete", myConnection);
                myCommand.CommandType = CommandType.StoredProcedure;
                myCommand.Parameters.Add("@Action", SqlDbType.Int).Value = (int)DataProviderAction.Delete;
                myCommand.Parameters.Add("@CategoryID", SqlDbType.Int).Value = categoryID;

                myConnection.Open();
                myCommand.ExecuteNonQuery();

                // Children are deleted after the given category, in list order, each time by
                // rebinding @CategoryID on the same command; an empty list deletes only the given
                // category. No transaction spans these calls, so a failure partway keeps the
                // deletions already done.
                foreach (int temp in allChildCategoryIDs)
                {
                    myCommand.Parameters["@CategoryID"].Value = temp;
                    myCommand.ExecuteNonQuery();
                }
                myCommand.Dispose();
                myConnection.Close();
            }
        }

        /// <summary>
        /// 合并分类
        /// </summary>
        public override void Merge(int fromCategoryID, int toCategoryID)
        {
            using (SqlConnection myConnection = GetSqlConnection())
            {
                SqlCommand myCommand = new SqlCommand(databaseOwner + ".pribenix_SiteCategory_Merge", myConnection);
                myCommand.CommandType = CommandType.StoredProcedure;
                myCommand.Parameters.Add("@fromCategoryID", SqlDbType.Int).Value = fromCategoryID;
                myCommand.Parameters.Add("@toCategoryID", SqlDbType.Int).Value = toCategoryID;

                myConnection.Open();
                myCommand.ExecuteNonQuery();
                myConnection.Close();
            }
        }

        /// <summary>
        /// 移动分类
        /// </summary>
        public override void Move(int fromCategoryID, int toCategoryID)
        {
            using (SqlConnection myConnection = GetSqlConnection())
            {
                // Takes the same two ID parameters as Merge but runs a different procedure.
                SqlCommand myCommand = new SqlCommand(databaseOwner + ".pribenix_SiteCategory_Move", myConnection);
                myCommand.CommandType = CommandType.StoredProcedure;
                myCommand.Parameters.Add("@fromCategoryID", SqlDbType.Int).Value = fromCategoryID;
                myCommand.Parameters.Add("@toCategoryID", SqlDbType.Int).Value = toCategoryID;

                myConnection.Open();
                myCommand.ExecuteNonQuery();
                myConnection.Close();
            }
        }

        /// <summary>
        /// 更新分类的深度
        /// </summary>
        /// <param name="CategoryID">父分类ID</param>
        /// <param name="Depth">父分类的深度</param>
        public override void UpdateSiteCategoryDepth(int CategoryID, int Depth)
        {
            using (SqlConnection myConnection = GetSqlConnection())
            {
                SqlCommand myCommand = new SqlCommand(databaseOwner + ".pribenix_SiteCategory_UpdateDepth", myConnection);
                myCommand.CommandType = CommandType.StoredProcedure;
                myCommand.Parameters.Add("@CategoryID", SqlDbType.Int).Value = CategoryID;
                myCommand.Parameters.Add("@Depth", SqlDbType.Int).Value = Depth;

                myConnection.Open();
                myCommand.ExecuteNonQuery();
                myConnection.Close();
            }
        }

        /// <summary>
        /// 获取Item列表
        /// </summary>
        /// <param name="maxDepth">输出类别列表的最大深度</param>
        /// <returns>Item 列表</returns>
        public override List<SiteCategory> GetSiteCategories(int applicationID, out int maxDepth)
        {
            using (SqlConnection myConnection = GetSqlConnection())
            {
                SqlCommand myCommand = new SqlCommand(databaseOwner + ".pribenix_SiteCategories_Get", myConnection);
                myCommand.CommandType = CommandType.StoredProcedure;
                // SqlClient fills output parameters only after the reader is closed, which is why
                // @MaxDepth is read after the using block.
                myCommand.Parameters.Add("@MaxDepth", SqlDbType.Int).Direction = ParameterDirection.Output;
                myCommand.Parameters.Add("@ApplicationID", SqlDbType.Int).Value = applicationID;

                List<SiteCategory> items = new List<SiteCategory>();
                myConnection.Open();
                using (SqlDataReader reader = myCommand.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    while (reader.Read())
                    {
                        items.Add(PopulateSiteCategoryFromIDataReader(reader));
                    }
                    reader.Close();
                }
                myConnection.Close();
                // Defaults to 0 when the procedure leaves @MaxDepth as NULL.
                maxDepth = 0;
                if (myCommand.Parameters["@MaxDepth"].Value != DBNull.Value)
                {
                    maxDepth = Convert.ToInt32(myCommand.Parameters["@MaxDepth"].Value);
                }
                return items;
            }
        }

        /// <summary>
        /// 获取Item列表
        /// </summary>
        /// <param name="maxDepth">输出类别列表的最大深度</param>
        /// <returns>Item 列表</returns>
        public override List<T> GetSiteCategories<T>(out int maxDepth)
        {
            using (SqlConnection myConnection = GetSqlConnection())
            {
                SqlCommand myCommand = new SqlCommand(databaseOwner + ".pribenix_SiteCategories_Get", myConnection);
                myCommand.CommandType = CommandType.StoredProcedure;
                myCommand.Parameters.Add("@MaxDepth", SqlDbType.Int).Direction = ParameterDirection.Output;
                // The application ID comes from a freshly constructed T, so each category type
                // supplies its own default ApplicationID instead of the caller passing one; this
                // requires T to have a parameterless constructor.
                myCommand.Parameters.Add("@ApplicationID", SqlDbType.Int).Value = new T().ApplicationID;

                List<T> items = new List<T>();
                myConnection.Open();
                using (SqlDataReader reader = myCommand.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    while (reader.Read())
                    {
                        // The generic populate method builds each row as T, so the list holds the
                        // caller's category type.
                        items.Add(PopulateSiteCategoryFromIDataReader<T>(reader));
                    }
                    reader.Close();
                }
                myConnection.Close();
                // Applies the same NULL-to-0 rule as the non-generic overload.
                if (myCommand.Parameters["@MaxDepth"].Value == DBNull.Value)
                {
                    maxDepth = 0;
                }
                else
                {
                    maxDepth = Convert.ToInt32(myCommand.Parameters["@MaxDepth"].Value);
                }
                return items;
            }
        }

        #endregion
    }

}

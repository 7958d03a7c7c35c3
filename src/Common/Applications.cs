/*
 * Answers whether an application is enabled, reads an application's content counts, and installs
 * an application into a user's area. The enabled check uses a cached list of disabled application
 * IDs from UserDataProvider. The other two methods call stored procedures directly, using the
 * "writableConnection" connection string and a fixed dbo schema.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

using DalroNia.Caching;
using DalroNia.Configuration;

namespace DalroNia.Common
{
    /// <summary>
    /// 站点的应用：是否启用
    /// </summary>
    public static class Applications
    {
        private static readonly PRIBENIXCacheManager CacheManager = PRIBENIXCacheManagerFactory.GetCacheManager(CacheManagerNames.Instance().Configuration());

        /// <summary>
        /// 应用是否启用（pribenix_Applications 中没有停用的应用都是启用的）
        /// </summary>
        public static bool IsEnabled(int applicationID)
        {
            // The whole disabled list is cached under one key, so any ID absent from it counts as
            // enabled and an empty list enables every application. Until the cache entry expires,
            // changes in the database are not seen.
            List<int> disabled = CacheManager.Get("Applications:Disabled") as List<int>;
            if (disabled == null)
            {
                disabled = UserDataProvider.Instance().GetDisabledApplicationIDs();
                CacheManager.Add("Applications:Disabled", disabled, PRIBENIXCacheManager.CachingExpirationType.UsualObjectCollection);
            }
            return !disabled.Contains(applicationID);
        }

        /// <summary>
        /// 获取应用（内容统计来自 pribenix_Application_Get）
        /// </summary>
        public static Application GetApplication(int applicationID)
        {
            // IsEnabled is resolved first, so the result carries it even when the procedure
            // returns no row.
            Application application = new Application { ApplicationID = applicationID, IsEnabled = IsEnabled(applicationID) };
            using (SqlConnection connection = new SqlConnection(PRIBENIXConfig.Instance().GetConnectionString("writableConnection")))
            {
                SqlCommand command = new SqlCommand("dbo.pribenix_Application_Get", connection);
                command.CommandType = CommandType.StoredProcedure;
                command.Parameters.Add("@ApplicationID", SqlDbType.Int).Value = applicationID;
                connection.Open();
                using (SqlDataReader dr = command.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    // With no row, TotalCount and CountInPast24Hours stay 0.
                    if (dr.Read())
                    {
                        application.TotalCount = Convert.ToInt32(dr["TotalCount"]);
                        application.CountInPast24Hours = Convert.ToInt32(dr["CountInPast24Hours"]);
                    }
                }
            }
            return application;
        }

        /// <summary>
        /// 为用户安装应用（在用户的空间中显示）
        /// </summary>
        public static void InstallApplication(int presentAreaID, int ownerID, int applicationID)
        {
            // Sends the area, owner and application IDs to pribenix_Application_Install in one
            // call; nothing is returned or checked.
            using (SqlConnection connection = new SqlConnection(PRIBENIXConfig.Instance().GetConnectionString("writableConnection")))
            {
                SqlCommand command = new SqlCommand("dbo.pribenix_Application_Install", connection);
                command.CommandType = CommandType.StoredProcedure;
                command.Parameters.Add("@PresentAreaID", SqlDbType.Int).Value = presentAreaID;
                command.Parameters.Add("@OwnerID", SqlDbType.Int).Value = ownerID;
                command.Parameters.Add("@ApplicationID", SqlDbType.Int).Value = applicationID;
                connection.Open();
                command.ExecuteNonQuery();
            }
        }
    }
}

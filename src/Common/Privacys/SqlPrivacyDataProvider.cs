/*
 * Reads one user's privacy levels through a stored procedure whose name is prefixed with the
 * configured database owner, and returns them as item key to level.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace DalroNia.Common
{
    /// <summary>
    /// 用户隐私设置的 SQL Server 数据提供者
    /// </summary>
    public class SqlPrivacyDataProvider : PrivacyDataProvider
    {
        private readonly string databaseOwner;
        private readonly string connectionString;

        public SqlPrivacyDataProvider(string databaseOwner, string connectionString)
        {
            this.databaseOwner = databaseOwner;
            this.connectionString = connectionString;
        }

        public override Dictionary<string, int> GetUserPrivacySettings(int userID)
        {
            Dictionary<string, int> settings = new Dictionary<string, int>();
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                // With owner "dbo" the call is dbo.pribenix_UserPrivacySettings_Get.
                SqlCommand command = new SqlCommand(databaseOwner + ".pribenix_UserPrivacySettings_Get", connection);
                command.CommandType = CommandType.StoredProcedure;
                command.Parameters.Add("@UserID", SqlDbType.Int).Value = userID;

                connection.Open();
                using (SqlDataReader dr = command.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    // Keys compare case-sensitively, and a repeated ItemKey keeps the last row; a
                    // database NULL in either column makes the cast throw.
                    while (dr.Read())
                        settings[(string)dr["ItemKey"]] = (int)dr["PrivacyLevel"];
                }
            }
            return settings;
        }
    }
}

using System;
using System.Data;
using System.Data.SqlClient;

namespace DalroNia.Common
{
    /// <summary>
    /// 用户数据提供者（SQL Server）
    /// </summary>
    public class SqlUserDataProvider : UserDataProvider
    {
        private string databaseOwner = "dbo";
        private string connectionString = null;

        public SqlUserDataProvider(string databaseOwner, string connectionString)
        {
            this.databaseOwner = databaseOwner;
            this.connectionString = connectionString;
        }

        public override User GetUser(int userID, string userName)
        {
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                SqlCommand command = new SqlCommand(databaseOwner + ".pribenix_User_Get", connection);
                command.CommandType = CommandType.StoredProcedure;
                command.Parameters.Add("@UserID", SqlDbType.Int).Value = userID;
                command.Parameters.Add("@UserName", SqlDbType.NVarChar, 64).Value = (object)userName ?? DBNull.Value;

                connection.Open();
                using (SqlDataReader dr = command.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    if (!dr.Read())
                        return null;

                    User user = new User();
                    user.UserID = (int)dr["UserID"];
                    user.MembershipID = (Guid)dr["MembershipID"];
                    user.UserName = (string)dr["UserName"];
                    user.DisplayName = (string)dr["DisplayName"];
                    user.Password = (string)dr["Password"];
                    user.PrivateEmail = (string)dr["PrivateEmail"];
                    user.PublicEmail = (string)dr["PublicEmail"];
                    user.UserType = (UserTypes)(int)dr["UserType"];
                    user.IsActivated = (bool)dr["IsActivated"];
                    user.IsBanned = (bool)dr["IsBanned"];
                    user.Language = (string)dr["Language"];
                    user.Theme = (string)dr["Theme"];
                    user.ThemeAppearance = (string)dr["ThemeAppearance"];
                    user.Rank = (int)dr["Rank"];
                    user.DatabaseQuota = (long)dr["DatabaseQuota"];
                    user.DatabaseQuotaUsed = (long)dr["DatabaseQuotaUsed"];
                    user.CreateDate = (DateTime)dr["CreateDate"];
                    user.LastActivity = (DateTime)dr["LastActivity"];

                    dr.NextResult();
                    while (dr.Read())
                        user.RoleNames.Add((string)dr["RoleName"]);
                    return user;
                }
            }
        }

        public override int CreateUser(User user)
        {
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                SqlCommand command = new SqlCommand(databaseOwner + ".pribenix_User_Create", connection);
                command.CommandType = CommandType.StoredProcedure;
                command.Parameters.Add("@UserName", SqlDbType.NVarChar, 64).Value = user.UserName;
                command.Parameters.Add("@DisplayName", SqlDbType.NVarChar, 64).Value = user.DisplayName;
                command.Parameters.Add("@Password", SqlDbType.NVarChar, 128).Value = user.Password;
                command.Parameters.Add("@PrivateEmail", SqlDbType.NVarChar, 256).Value = user.PrivateEmail ?? string.Empty;
                command.Parameters.Add("@UserType", SqlDbType.Int).Value = (int)user.UserType;
                command.Parameters.Add("@Language", SqlDbType.NVarChar, 32).Value = user.Language ?? string.Empty;
                command.Parameters.Add("@UserID", SqlDbType.Int).Direction = ParameterDirection.Output;

                connection.Open();
                command.ExecuteNonQuery();
                return (int)command.Parameters["@UserID"].Value;
            }
        }
    }
}

/*
 * Implements the friend provider with SQL Server stored procedures whose names are prefixed by the
 * configured database owner. Each call opens its own connection, runs one procedure and copies one
 * integer column per row into a new list. The list is empty, not null, when no rows come back.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace DalroNia.Common
{
    /// <summary>
    /// 好友数据提供者（SQL Server）
    /// </summary>
    public class SqlFriendDataProvider : FriendDataProvider
    {
        private string databaseOwner = "dbo";
        private string connectionString = null;

        public SqlFriendDataProvider(string databaseOwner, string connectionString)
        {
            this.databaseOwner = databaseOwner;
            this.connectionString = connectionString;
        }

        public override List<int> GetFriendUserIDs(int userID)
        {
            List<int> userIDs = new List<int>();
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                SqlCommand command = new SqlCommand(databaseOwner + ".pribenix_Friends_GetFriendUserIDs", connection);
                command.CommandType = CommandType.StoredProcedure;
                command.Parameters.Add("@UserID", SqlDbType.Int).Value = userID;

                connection.Open();
                // CloseConnection closes the connection as soon as the reader is disposed; the
                // outer using still disposes the connection object.
                using (SqlDataReader dr = command.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    // The direct int cast expects FriendUserID to hold a non-null integer in every
                    // row.
                    while (dr.Read())
                        userIDs.Add((int)dr["FriendUserID"]);
                }
            }
            return userIDs;
        }

        public override List<FriendConnectPath> GetConnectPaths(int userID, int maxDepth)
        {
            List<FriendConnectPath> paths = new List<FriendConnectPath>();
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                SqlCommand command = new SqlCommand(databaseOwner + ".pribenix_Friends_GetConnectPaths", connection);
                command.CommandType = CommandType.StoredProcedure;
                command.Parameters.Add("@UserID", SqlDbType.Int).Value = userID;
                command.Parameters.Add("@MaxDepth", SqlDbType.Int).Value = maxDepth;

                connection.Open();
                using (SqlDataReader dr = command.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    // Rows keep the order the procedure returns them in, so any nearest-first
                    // ordering comes from the procedure itself.
                    while (dr.Read())
                        paths.Add(new FriendConnectPath { ToUserID = (int)dr["ToUserID"] });
                }
            }
            return paths;
        }
    }
}

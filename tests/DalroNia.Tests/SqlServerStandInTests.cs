/*
 * Exercises the database server through System.Data.SqlClient with two cases. One is a stored
 * procedure that returns two result sets and two output parameters. The other is an error that
 * arrives as a SqlException without ending the connection. Both tests read the roles and users the
 * installed site already holds.
 */
using System.Data;
using System.Data.SqlClient;
using Xunit;

namespace DalroNia.Tests
{
    /// <summary>
    /// The rules of the SQL Server stand-in (stubs/SqlServer) that the data providers rest on,
    /// through System.Data.SqlClient as the providers use it, on the installed database.
    /// </summary>
    [Collection("Site")]
    public class SqlServerStandInTests
    {
        public SqlServerStandInTests(InstalledSite site)
        {
        }

        [Fact]
        public void StoredProcedure_ReturnsSeveralResultSetsAndOutputParameters()
        {
            using (var connection = new SqlConnection(InstalledSite.ConnectionString))
            {
                connection.Open();
                // Dropping first lets the procedure be created anew on every run.
                new SqlCommand("drop procedure if exists test_Roles_Get", connection).ExecuteNonQuery();
                new SqlCommand(@"create procedure test_Roles_Get(in p_Prefix varchar(64), out p_TotalRecords int, out p_Echo varchar(64))
                    begin
                        select RoleID, RoleName from pribenix_Roles where RoleName like concat(p_Prefix, '%') order by RoleID;
                        select UserName from pribenix_Users;
                        select count(*) into p_TotalRecords from pribenix_Roles where RoleName in ('RegisteredUsers', 'Administrators', 'ContentAdministrators');
                        set p_Echo = p_Prefix;
                    end", connection).ExecuteNonQuery();

                // The call uses a dbo. prefix and @-prefixed parameter names, while the definition
                // uses p_ names; the asserts show each value reaches its counterpart.
                var command = new SqlCommand("dbo.test_Roles_Get", connection);
                command.CommandType = CommandType.StoredProcedure;
                command.Parameters.Add("@Prefix", SqlDbType.NVarChar, 64).Value = "Admin";
                command.Parameters.Add("@TotalRecords", SqlDbType.Int).Direction = ParameterDirection.Output;
                command.Parameters.Add("@Echo", SqlDbType.NVarChar, 64).Direction = ParameterDirection.Output;
                using (SqlDataReader reader = command.ExecuteReader())
                {
                    // Prefix Admin matches exactly one role, since LIKE 'Admin%' only matches
                    // names that begin with it.
                    Assert.True(reader.Read());
                    Assert.Equal("Administrators", reader.GetString(reader.GetOrdinal("RoleName")));
                    Assert.False(reader.Read());
                    Assert.True(reader.NextResult());
                    Assert.True(reader.Read());
                    Assert.Equal(InstalledSite.AdminName, reader["UserName"]);
                    // Selecting a count into an output parameter produces no third result set.
                    Assert.False(reader.NextResult());
                }
                // Output parameters are read only after the reader is disposed, when ADO.NET fills
                // their values; 3 is the count of the three named roles.
                Assert.Equal(3, (int)command.Parameters["@TotalRecords"].Value);
                Assert.Equal("Admin", command.Parameters["@Echo"].Value);
            }
        }

        [Fact]
        public void Error_ReachesTheCallerAsSqlException_AndTheConnectionGoesOn()
        {
            using (var connection = new SqlConnection(InstalledSite.ConnectionString))
            {
                connection.Open();
                var missing = new SqlCommand("pribenix_NoSuchProcedure", connection);
                missing.CommandType = CommandType.StoredProcedure;
                SqlException e = Assert.Throws<SqlException>(() => missing.ExecuteNonQuery());
                // 2812 is the number SQL Server gives when a stored procedure is not found.
                Assert.Equal(2812, e.Number);

                // The same open connection still runs a query after the failure.
                Assert.Equal(3, (int)new SqlCommand("select count(*) from pribenix_Roles where RoleName in ('RegisteredUsers', 'Administrators', 'ContentAdministrators')", connection).ExecuteScalar());
            }
        }
    }
}

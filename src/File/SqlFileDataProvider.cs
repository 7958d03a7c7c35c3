/*
 * A SQL Server implementation of the file data provider in which every operation calls a stored
 * procedure, prefixed with the configured database owner. Each call opens its own connection
 * inside a using block, so no connection is shared between calls. Paged reads build their command
 * and hand it to ReadThreads. ReadThreads opens the connection, maps the first result set into
 * FileThread objects and takes the total count from the second.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using DalroNia.Common;

namespace DalroNia.File
{
    /// <summary>
    /// 文件的SQL数据访问提供程序
    /// </summary>
    public class SqlFileDataProvider : FileDataProvider
    {
        private string databaseOwner = "dbo";
        private string connectionString = null;

        /// <summary>
        /// 构造函数
        /// </summary>
        public SqlFileDataProvider(string databaseOwner, string connectionString)
        {
            this.databaseOwner = databaseOwner;
            this.connectionString = connectionString;
        }

        /// <summary>
        /// Prefixes the owner and marks the command as a stored procedure call; owner dbo and
        /// pribenix_FileThread_Get give dbo.pribenix_FileThread_Get.
        /// </summary>
        private SqlCommand CreateCommand(SqlConnection connection, string procedure)
        {
            SqlCommand command = new SqlCommand(databaseOwner + "." + procedure, connection);
            command.CommandType = CommandType.StoredProcedure;
            return command;
        }

        #region 文件空间

        /// <summary>
        /// 创建文件空间
        /// </summary>
        public override void CreateSection(FileSection section)
        {
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                // DateCreated is not passed, and a null SectionName is sent as an empty string
                // rather than as NULL.
                SqlCommand command = CreateCommand(connection, "pribenix_FileSection_Create");
                command.Parameters.Add("@OwnerUserID", SqlDbType.Int).Value = section.OwnerUserID;
                command.Parameters.Add("@SectionName", SqlDbType.NVarChar, 256).Value = section.SectionName ?? string.Empty;
                command.Parameters.Add("@IsActive", SqlDbType.Bit).Value = section.IsActive;
                command.Parameters.Add("@EnableSearch", SqlDbType.Bit).Value = section.EnableSearch;
                connection.Open();
                command.ExecuteNonQuery();
            }
        }

        #endregion

        #region 文件

        /// <summary>
        /// 获取文件
        /// </summary>
        public override FileThread GetThread(int threadID)
        {
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                SqlCommand command = CreateCommand(connection, "pribenix_FileThread_Get");
                command.Parameters.Add("@ThreadID", SqlDbType.Int).Value = threadID;
                connection.Open();
                // CloseConnection closes the connection when the reader is disposed. Only the
                // first row is read; with no row, the method falls through to return null.
                using (IDataReader dr = command.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    if (dr.Read())
                        return PopulateFileThreadFromIDataReader(dr);
                }
            }
            return null;
        }

        /// <summary>
        /// 按查询条件获取文件
        /// </summary>
        public override PagingDataSet<FileThread> GetThreads(FileThreadQuery query)
        {
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                SqlCommand command = CreateCommand(connection, "pribenix_FileThreads_Get");
                command.Parameters.Add("@OwnerUserID", SqlDbType.Int).Value = query.OwnerUserID;
                command.Parameters.Add("@OnlyPublic", SqlDbType.Bit).Value = query.OnlyPublic;
                // A null status becomes DBNull rather than a number, so the procedure can tell no
                // filter apart from any enum value. Set values go as their integer.
                command.Parameters.Add("@AuditingStatusForDisplay", SqlDbType.Int).Value = query.AuditingStatusForDisplay.HasValue ? (object)(int)query.AuditingStatusForDisplay.Value : DBNull.Value;
                command.Parameters.Add("@SortBy", SqlDbType.Int).Value = (int)query.SortBy;
                command.Parameters.Add("@SortOrder", SqlDbType.Int).Value = (int)query.SortOrder;
                command.Parameters.Add("@PageSize", SqlDbType.Int).Value = query.PageSize;
                // When paging is off, the procedure is always asked for page 1 with PageSize rows.
                command.Parameters.Add("@PageIndex", SqlDbType.Int).Value = query.EnablePaging ? query.PageIndex : 1;
                return ReadThreads(connection, command, query.PageSize, query.PageIndex);
            }
        }

        /// <summary>
        /// 后台获取文件
        /// </summary>
        public override PagingDataSet<FileThread> GetThreadsForAdmin(int pageSize, int pageIndex, AuditingStatusesForDisplay? auditingStatusForDisplay, int userID, string keywords)
        {
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                SqlCommand command = CreateCommand(connection, "pribenix_FileThreads_GetForAdmin");
                // The status uses the same null-to-DBNull rule as in GetThreads, and a null
                // keyword is sent as an empty string.
                command.Parameters.Add("@AuditingStatusForDisplay", SqlDbType.Int).Value = auditingStatusForDisplay.HasValue ? (object)(int)auditingStatusForDisplay.Value : DBNull.Value;
                command.Parameters.Add("@UserID", SqlDbType.Int).Value = userID;
                command.Parameters.Add("@Keywords", SqlDbType.NVarChar, 256).Value = keywords ?? string.Empty;
                command.Parameters.Add("@PageSize", SqlDbType.Int).Value = pageSize;
                command.Parameters.Add("@PageIndex", SqlDbType.Int).Value = pageIndex;
                return ReadThreads(connection, command, pageSize, pageIndex);
            }
        }

        /// <summary>
        /// 读取分页的文件（第一个结果集为当前页的文件，第二个为总数）
        /// </summary>
        private static PagingDataSet<FileThread> ReadThreads(SqlConnection connection, SqlCommand command, int pageSize, int pageIndex)
        {
            List<FileThread> threads = new List<FileThread>();
            int totalRecords = 0;
            // The connection is opened here, so callers must pass it still closed; opening an
            // already open SqlConnection throws.
            connection.Open();
            using (IDataReader dr = command.ExecuteReader(CommandBehavior.CloseConnection))
            {
                while (dr.Read())
                    threads.Add(PopulateFileThreadFromIDataReader(dr));
                // The total is the first column of the first row of the second result set, and it
                // stays 0 if that set is missing or empty. For example, 25 matches at PageSize 10
                // arrive as 10 page rows plus a total of 25.
                if (dr.NextResult() && dr.Read())
                    totalRecords = Convert.ToInt32(dr[0]);
            }
            // The returned set records the page index and size it was given, not values reported
            // by the database.
            return new PagingDataSet<FileThread>(threads) { PageIndex = pageIndex, PageSize = pageSize, TotalRecords = totalRecords };
        }

        #endregion
    }
}

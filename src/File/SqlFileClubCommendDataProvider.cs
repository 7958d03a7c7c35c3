/*
 * Implements the club recommendation store for file threads on SQL Server, using stored procedures
 * under the configured database owner. OperateApplicationThreadToClub sends a whole recommendation
 * to one create/update/delete procedure, DeleteApplicationThreadToClub calls that procedure with
 * just an ID, and GetApplicationCommend reads a single row. GetApplicationCommends builds a row
 * query and a count query as text from a ClubApplicationCommendQuery. It hands both to a paging
 * procedure and fills a PagingDataSet from the result sets. Each method opens its own connection,
 * and rows become entities through ClubCommendDataProvider.PopulateClubApplicationCommend.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;

using DalroNia.Configuration;
using DalroNia.Common;
using DalroNia.Utils;
using DalroNia.Club;

namespace DalroNia.File
{
    /// <summary>
    /// 俱乐部推荐SQL数据访问提供程序
    /// </summary>
    public class SqlFileClubCommendDataProvider : FileClubCommendDataProvider
    {
        private string databaseOwner = "dbo";
        /// <summary>
        /// databaseOwner prefixes every procedure name and the table name in the built queries;
        /// connectionString can be replaced later through ConnectionString.
        /// </summary>
        private string connectionString = null;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="databaseOwner"></param>
        /// <param name="connectionString"></param>
        public SqlFileClubCommendDataProvider(string databaseOwner, string connectionString)
        {
            this.connectionString = connectionString;
            this.databaseOwner = databaseOwner;
        }

        /// <summary>
        /// 获取Sql数据库连接
        /// </summary>
        /// <returns></returns>
        private SqlConnection GetSqlConnection()
        {
            try
            {
                // Any exception while constructing the connection, such as one from a malformed
                // connection string, is rethrown as a PRIBENIXException of type DataProvider.
                // Opening happens later, so server errors are not caught here.
                return new SqlConnection(ConnectionString);
            }
            catch
            {
                throw new PRIBENIXException(ExceptionType.DataProvider, "SQL Connection String is invalid.");
            }
        }

        /// <summary>
        /// Sql数据库连接字符串
        /// </summary>
        public string ConnectionString
        {
            get
            {
                return connectionString;
            }
            set
            {
                connectionString = value;
            }
        }

      
        #region Create Update Delete

        /// <summary>
        /// 数据操作(创建、更新、删除)俱乐部推荐文件
        /// </summary>
        /// <param name="entity">俱乐部推荐文件</param>
        /// <param name="action">数据操作类型</param>
        public override void OperateApplicationThreadToClub(ClubApplicationCommend entity, DataProviderAction action)
        {
            using (SqlConnection sqlConnection = GetSqlConnection())
            {
                SqlCommand command = new SqlCommand(databaseOwner + ".pribenix_ClubCommendFileThread_CreateUpdateDelete", sqlConnection);
                command.CommandType = CommandType.StoredProcedure;

                command.Parameters.Add("@Action", SqlDbType.Int).Value = (int)action;

                // On create, the ID is an output parameter filled in by the procedure; on update
                // or delete, the entity's existing CommendID identifies the row.
                if (action == DataProviderAction.Create)
                {
                    command.Parameters.Add("@CommendID", SqlDbType.Int).Direction = ParameterDirection.Output;
                }
                else
                {
                    command.Parameters.Add("@CommendID", SqlDbType.Int).Value = entity.CommendID;
                }

                command.Parameters.Add("@ThreadID", SqlDbType.Int).Value = entity.ThreadID;
                command.Parameters.Add("@ClubID", SqlDbType.Int).Value = entity.ClubID;
                command.Parameters.Add("@Commender", SqlDbType.NVarChar, 256).Value = entity.Commender;
                command.Parameters.Add("@CommenderUserID", SqlDbType.Int).Value = entity.CommenderUserID;                
                command.Parameters.Add("@Author", SqlDbType.NVarChar, 256).Value = entity.Author;
                command.Parameters.Add("@AuthorUserID", SqlDbType.Int).Value = entity.AuthorUserID;
                command.Parameters.Add("@Subject", SqlDbType.NVarChar).Value = entity.Subject;
                command.Parameters.Add("@IsEssential", SqlDbType.Bit).Value = entity.IsEssential;
                command.Parameters.Add("@SpecialOrder", SqlDbType.Int).Value = entity.SpecialOrder;
                command.Parameters.Add("@ClubApplicationCommendStatus", SqlDbType.Int).Value = entity.ClubApplicationCommendStatus;              
                command.Parameters.Add("@AuditingStatus", SqlDbType.Int).Value = entity.AuditingStatus;


                // Extended properties travel as two NText parameters: the serialized key list and
                // value list from GetSerializerData.
                SerializerData sData= entity.GetSerializerData();

                command.Parameters.Add("@PropertyNames", SqlDbType.NText).Value = sData.Keys;
                command.Parameters.Add("@PropertyValues", SqlDbType.NText).Value = sData.Values;


                sqlConnection.Open();

                command.ExecuteNonQuery();

                sqlConnection.Close();

                // The output value is only readable after ExecuteNonQuery, so the new CommendID is
                // copied back into the entity after the call. Update and delete leave the entity
                // unchanged.
                if (action == DataProviderAction.Create)
                {
                    //为公共属性赋值
                    entity.CommendID =Convert.ToInt32(command.Parameters["@CommendID"].Value);
                }
            }
        }

        #endregion



        #region Delete

        /// <summary>
        /// 删除俱乐部推荐文件
        /// </summary>
        /// <param name="conmmendID">推荐ID</param>
        public override void DeleteApplicationThreadToClub(int conmmendID)
        {
           

            // Deletion reuses the create/update/delete procedure with the Delete action and only
            // the ID, with no entity fields.
            using (SqlConnection sqlConnection = GetSqlConnection())
            {
                SqlCommand command = new SqlCommand(databaseOwner + ".pribenix_ClubCommendFileThread_CreateUpdateDelete", sqlConnection);
                command.CommandType = CommandType.StoredProcedure;

                command.Parameters.Add("@Action", SqlDbType.Int).Value = (int)DataProviderAction.Delete;
                command.Parameters.Add("@CommendID", SqlDbType.Int).Value = conmmendID;

                sqlConnection.Open();
                command.ExecuteNonQuery();
                sqlConnection.Close();
            }
        }

        #endregion


        #region GetGetUserAppLastData

        public override ClubApplicationCommend GetApplicationCommend(int commendID)
        {
            using (SqlConnection sqlConnection = GetSqlConnection())
            {
                SqlCommand command = new SqlCommand(databaseOwner + ".pribenix_ClubCommendFileThread_Get", sqlConnection);
                command.CommandType = CommandType.StoredProcedure;

                command.Parameters.Add("@CommendID", SqlDbType.Int).Value = commendID;

                ClubApplicationCommend entity = null;

                sqlConnection.Open();

                // CloseConnection ties the connection's lifetime to the reader, and SingleRow asks
                // for at most one row. When no row matches, entity stays null, which is what the
                // caller receives.
                using (SqlDataReader reader = command.ExecuteReader(CommandBehavior.CloseConnection | CommandBehavior.SingleRow))
                {
                    if (reader.Read())
                    {
                        entity = ClubCommendDataProvider.PopulateClubApplicationCommend(reader);                       
                    }

                    reader.Close();
                }

                sqlConnection.Close();

                return entity;
            }
        }


        public override PagingDataSet<ClubApplicationCommend> GetApplicationCommends(ClubApplicationCommendQuery query)
        {
            using (SqlConnection sqlConnection = GetSqlConnection())
            { 
                SqlCommand command = new SqlCommand(databaseOwner + ".pribenix_ClubCommendFileThreads_Get", sqlConnection);
                command.CommandType = CommandType.StoredProcedure;

                // Stays true when paging is on, so a count query runs and TotalRecords reflects
                // every match; it is switched off when paging is off.
                bool returnRecordCount = true;

                StringBuilder sbCount = new StringBuilder("SET Transaction Isolation Level Read UNCOMMITTED select ");
                StringBuilder sbSql = new StringBuilder("SET Transaction Isolation Level Read UNCOMMITTED select ");

                if (query.EnablePaging)
                {
                    // With paging on, a positive MaxRecords caps the selected rows. Otherwise TOP
                    // is PageSize times PageIndex, so 20 and 3 give TOP 60, enough to reach the
                    // end of page 3.
                    if (query.MaxRecords > 0)
                    {
                        sbSql.AppendFormat(" Top {0} ", query.MaxRecords);
                    }
                    else
                    {
                        sbSql.AppendFormat(" Top {0} ", query.PageSize * query.PageIndex);
                    }
                }
                else
                {
                    // Without paging, only the first PageSize rows are taken and no count is
                    // requested; for example TOP 20 whatever PageIndex is.
                    sbSql.AppendFormat(" Top {0} ", query.PageSize);
                    returnRecordCount = false;
                }

                sbCount.Append(" COUNT (T.CommendID) ");
                
                sbSql.Append(" T.CommendID ");

                StringBuilder sbTableJoin = new StringBuilder();
                sbTableJoin.AppendFormat(" from {0}.pribenix_ClubCommendFileThreads T ", databaseOwner);

                // Starting with WHERE 1 = 1 lets every optional filter below be appended with a
                // leading AND, whichever of them apply.
                StringBuilder sbFilter = new StringBuilder(" WHERE 1 = 1 ");//用于条件查询和分页判断
                StringBuilder sbOrder = new StringBuilder(" ORDER BY ");

               

                if (query.ClubID > 0)
                {
                    sbFilter.AppendFormat(" and T.ClubID = {0} ", query.ClubID);
                }

                // 只允许输出精华|非精华传值默认为输出全部

                if (query.IsEssential != null)
                {
                    // Reached only for a non-null IsEssential; a null value adds no condition, so
                    // both essential and non-essential rows match.
                    if (query.IsEssential.Value == true)
                    {
                        sbFilter.AppendFormat(" AND T.IsEssential =1 ");

                    }
                    else
                    {
                        sbFilter.AppendFormat(" AND T.IsEssential =0 ");

                    }

                }

                // SpecialOrder is always filtered, with no null or sentinel check, so every query
                // matches exactly one SpecialOrder value.
                sbFilter.AppendFormat(" AND T.SpecialOrder = {0}",query.SpecialOrder);

                if (query.AuditingStatus != null)
                {
                    sbFilter.AppendFormat(" AND T.AuditingStatus = {0}", ((int)query.AuditingStatus.Value));
                }

                if (query.AuthorUserID > 0)
                {
                    sbFilter.AppendFormat(" AND T.AuthorUserID= {0} ",query.AuthorUserID);
                }

                if (query.ClubApplicationCommendStatus != null)
                {
                    sbFilter.AppendFormat(" AND T.ClubApplicationCommendStatus= {0} ", (int)query.ClubApplicationCommendStatus.Value);
                }

              

                if (query.CommendID > 0)
                {
                    sbFilter.AppendFormat(" AND T.CommendID= {0} ", query.CommendID);
                }

                if (query.ThreadID>0)
                {
                    sbFilter.AppendFormat(" AND T.ThreadID={0} ", query.ThreadID);
                }

              
                if (query.CommenderUserID > 0)
                {
                    sbFilter.AppendFormat(" AND T.CommenderUserID= {0} ",query.CommenderUserID);
                }


                if (!string.IsNullOrEmpty(query.Subject))
                {
                    // Single quotes are doubled so the value stays inside the SQL string literal.
                    // No wildcards are added, so unless the caller supplies %, LIKE matches the
                    // exact subject.
                    sbFilter.AppendFormat(" AND T.Subject like '{0}' ", query.Subject.Replace("'", "''"));
                }





                //排序


                switch (query.SortBy)
                {
                    // Every SortBy value falls to the default branch, so rows are always ordered
                    // by CommendedDate.
                    default:
                        sbOrder.Append(" T.CommendedDate ");
                        break;
                }


                // Any order other than Descending appends no keyword, which SQL Server treats as
                // ascending.
                if (query.SortOrder == Common.SortOrder.Descending)
                {
                    sbOrder.Append(" desc ");
                }

                




                // 表连接

                sbCount.Append(sbTableJoin.ToString());
                sbCount.Append(sbFilter.ToString());



                // Both queries share the same join and filter text; only the row query adds the
                // ORDER BY and its TOP limit, so the count covers every match.
                sbSql.Append(sbTableJoin.ToString());
                sbSql.Append(sbFilter.ToString());

                sbSql.Append(sbOrder.ToString());



                command.Parameters.Add("@SqlPopulate", SqlDbType.NText).Value = sbSql.ToString();

                command.Parameters.Add("@sqlCount", SqlDbType.NText).Value = sbCount.ToString();
                command.Parameters.Add("@returnRecordCount", SqlDbType.Bit).Value = returnRecordCount;
                // The procedure receives a zero-based page index, so page 3 goes as 2.
                command.Parameters.Add("@PageIndex", SqlDbType.Int).Value = query.PageIndex - 1;
                command.Parameters.Add("@PageSize", SqlDbType.Int).Value = ValueHelper.GetSafeSqlInt(query.PageSize);

                PagingDataSet<ClubApplicationCommend> records = new PagingDataSet<ClubApplicationCommend>();
                sqlConnection.Open();

                using (SqlDataReader reader = command.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    // The first result set holds the page rows, each turned into an entity in
                    // order.
                    while (reader.Read())
                    {
                        records.Records.Add(ClubCommendDataProvider.PopulateClubApplicationCommend(reader));
                    }

                    if (returnRecordCount)
                    {
                        // The total comes from the first column of the second result set; if that
                        // set is not returned, TotalRecords keeps the PagingDataSet default.
                        if (reader.NextResult() && reader.Read())
                        {
                            records.TotalRecords = Convert.ToInt32(reader[0]);
                        }
                        // Clamps the reported total to MaxRecords, so a MaxRecords of 50 with 120
                        // matches reports 50.
                        if (query.MaxRecords > 0 && records.TotalRecords > query.MaxRecords)
                        {
                            records.TotalRecords = query.MaxRecords;
                        }
                    }
                    else
                    {
                        // Without a count query, the total is just the number of rows read, which
                        // is at most PageSize.
                        records.TotalRecords = records.Records.Count;
                    }
                    reader.Close();
                }

                sqlConnection.Close();
                // The page settings echoed back are the query's own PageIndex and PageSize, not
                // the zero-based value sent to the procedure.
                records.PageIndex = query.PageIndex;
                records.PageSize = query.PageSize;

                return records;
            }
        }


        #endregion
    }
}

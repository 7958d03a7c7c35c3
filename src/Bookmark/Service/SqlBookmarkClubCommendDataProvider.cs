/*
 * Stores and reads bookmark commends made to clubs in SQL Server through stored procedures, each
 * prefixed with the configured database owner. Each method gets its own connection from
 * GetSqlConnection, fills parameters from a ClubApplicationCommend or a query, runs one procedure
 * and closes the connection. Create, update and delete all go through one procedure chosen by an
 * @Action code, and on create the new CommendID comes back through an output parameter. Listing
 * builds a count statement and a select statement as text and passes both, with the page settings,
 * to a paging procedure. Rows are then mapped through the shared PopulateClubApplicationCommend.
 */
using System;
using System.Configuration.Provider;
using DalroNia.Club;
using DalroNia.Configuration;
using System.Data.SqlClient;
using DalroNia.Common;
using System.Data;
using System.Text;
using DalroNia.Utils;

namespace DalroNia.Bookmark
{
    public class SqlBookmarkClubCommendDataProvider : BookmarkClubCommendDataProvider
    {
        /// <summary>
        /// Schema prefix placed before every procedure and table name; it starts as dbo, but the
        /// constructor always overwrites it with its argument.
        /// </summary>
        string databaseOwner = "dbo";
        string connectionString = null;

        public SqlBookmarkClubCommendDataProvider(string databaseOwner, string connectionString)
        {
            this.connectionString = connectionString;
            this.databaseOwner = databaseOwner;
        }

        /// <summary>
        /// 获得数据库连接对象
        /// </summary>
        SqlConnection GetSqlConnection()
        {
            try
            {
                // Any exception from the SqlConnection constructor, such as one caused by a
                // malformed connection string, is rethrown as a PRIBENIXException of type
                // SQLError. The connection is returned unopened, and each caller opens it.
                return new SqlConnection(ConnectionString);
            }
            catch
            {
                throw new PRIBENIXException(ExceptionType.SQLError, "SQL Connection String is invalid.");
            }
        }

        #region 属性定义

        /// <summary>
        /// 数据库连接字符串
        /// </summary>
        public string ConnectionString
        {
            get { return connectionString; }
            set { connectionString = value; }
        }
        #endregion
        /// <summary>
        /// Sends the commend to the shared create/update/delete procedure, with the
        /// DataProviderAction value choosing the operation.
        /// </summary>
        public override void OperateApplicationThreadToClub(ClubApplicationCommend entity, DataProviderAction action)
        {
            
            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand sqlComm = new SqlCommand(databaseOwner + ".pribenix_ClubCommendBookmark_CreateUpdateDelete", conn);
                sqlComm.CommandType = CommandType.StoredProcedure;
                sqlComm.Parameters.Add("@Action", SqlDbType.Int).Value = (int)action;

                // On create the ID does not exist yet, so @CommendID is an output parameter that
                // the procedure fills; update and delete pass the existing ID instead.
                if (action == DataProviderAction.Create)
                {
                    sqlComm.Parameters.Add("@CommendID", SqlDbType.Int).Direction = ParameterDirection.Output;
                }
                else
                {
                    sqlComm.Parameters.Add("@CommendID", System.Data.SqlDbType.Int).Value = entity.CommendID;
                }

                sqlComm.Parameters.Add("@ThreadID", System.Data.SqlDbType.Int).Value = entity.ThreadID;
                sqlComm.Parameters.Add("@ClubID", System.Data.SqlDbType.Int).Value = entity.ClubID;
                sqlComm.Parameters.Add("@Commender", System.Data.SqlDbType.NVarChar, 256).Value = entity.Commender;
                sqlComm.Parameters.Add("@CommenderUserID", System.Data.SqlDbType.Int).Value = entity.CommenderUserID;
                sqlComm.Parameters.Add("@Author", System.Data.SqlDbType.NVarChar, 256).Value = entity.Author;
                sqlComm.Parameters.Add("@AuthorUserID", System.Data.SqlDbType.Int).Value = entity.AuthorUserID;
                sqlComm.Parameters.Add("@Subject", System.Data.SqlDbType.NVarChar).Value = entity.Subject;
                sqlComm.Parameters.Add("@IsEssential", System.Data.SqlDbType.Bit).Value = entity.IsEssential;
                sqlComm.Parameters.Add("@SpecialOrder", System.Data.SqlDbType.Int).Value = entity.SpecialOrder;
                sqlComm.Parameters.Add("@ClubApplicationCommendStatus", System.Data.SqlDbType.Int).Value = entity.ClubApplicationCommendStatus;
                sqlComm.Parameters.Add("@AuditingStatus", System.Data.SqlDbType.Int).Value = entity.AuditingStatus;

                // Extra properties travel as two NText strings holding the serialized names and
                // values from GetSerializerData.
                SerializerData data = entity.GetSerializerData();
                sqlComm.Parameters.Add("@PropertyNames", SqlDbType.NText).Value = data.Keys;
                sqlComm.Parameters.Add("@PropertyValues", SqlDbType.NText).Value = data.Values;

                conn.Open();
                sqlComm.ExecuteNonQuery();
                conn.Close();

                // Output parameter values are available only after the command has run, so the new
                // ID is copied onto the entity here. On update or delete the entity is left
                // unchanged.
                if (action == DataProviderAction.Create)
                {
                    entity.CommendID = Convert.ToInt32(sqlComm.Parameters["@CommendID"].Value);
                }
            }

        }

        /// <summary>
        /// Deletes by ID alone, using the same procedure with the Delete action; no other columns
        /// are sent.
        /// </summary>
        public override void DeleteApplicationThreadToClub(int conmmendID)
        {
            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand sqlComm = new SqlCommand(databaseOwner + ".pribenix_ClubCommendBookmark_CreateUpdateDelete", conn);
                sqlComm.CommandType = CommandType.StoredProcedure;

                sqlComm.Parameters.Add("@Action", SqlDbType.Int).Value = (int)DataProviderAction.Delete;
                sqlComm.Parameters.Add("@CommendID", System.Data.SqlDbType.Int).Value = conmmendID;

                conn.Open();
                sqlComm.ExecuteNonQuery();
                conn.Close();
            }
        }

        /// <summary>
        /// Returns the commend with that ID, or null when the procedure returns no row.
        /// </summary>
        public override ClubApplicationCommend GetApplicationCommend(int commendID)
        {
            
            using (SqlConnection sqlConn = GetSqlConnection())
            {
                SqlCommand sqlComm = new SqlCommand(databaseOwner + ".pribenix_ClubCommendBookmark_Get", sqlConn);

                sqlComm.CommandType = CommandType.StoredProcedure;
                sqlComm.Parameters.Add("@CommendID", System.Data.SqlDbType.Int).Value = commendID;


                ClubApplicationCommend instance = null;
                sqlConn.Open();
                // SingleRow reads at most one row, and CloseConnection closes the connection when
                // the reader is closed.
                using (SqlDataReader sqlReader = sqlComm.ExecuteReader(CommandBehavior.SingleRow | CommandBehavior.CloseConnection))
                {
                    if (sqlReader.Read())
                    {
                        instance = ClubCommendDataProvider.PopulateClubApplicationCommend(sqlReader);
                    }

                    sqlReader.Close();
                }

                sqlConn.Close();

                return instance;
            }
        }

        /// <summary>
        /// Builds two SQL statements: sqlCount counts the matching rows and sqlPopulate selects
        /// their CommendIDs, both using the same FROM and WHERE text. The stored procedure runs
        /// them with the page settings. The returned rows are mapped into the result, and the total
        /// is read from a second result set.
        /// </summary>
        public override PagingDataSet<ClubApplicationCommend> GetApplicationCommends(ClubApplicationCommendQuery query)
        {
            using (SqlConnection sqlConn = GetSqlConnection())
            {
                using (SqlCommand sqlComm = new SqlCommand(databaseOwner + ".pribenix_ClubCommendBookmarks_Get", sqlConn))
                {
                    sqlComm.CommandType = CommandType.StoredProcedure;
                    bool returnRecordCount = true;
                    // Both statements begin with READ UNCOMMITTED, so they read without waiting
                    // for shared locks held by other transactions.
                    StringBuilder sqlCount = new StringBuilder("SET Transaction Isolation Level Read UNCOMMITTED select ");
                    StringBuilder sqlPopulate = new StringBuilder("SET Transaction Isolation Level Read UNCOMMITTED select ");
                    if (query.EnablePaging)
                    {
                        // With paging, the select is capped at MaxRecords when that is positive.
                        // Otherwise it takes PageSize * PageIndex rows, enough to reach the end of
                        // the requested page; for example, PageSize 20 and PageIndex 3 give Top
                        // 60.
                        if (query.MaxRecords > 0)
                        {
                            sqlPopulate.AppendFormat(" Top {0} ", query.MaxRecords);
                        }
                        else
                        {
                            sqlPopulate.AppendFormat(" Top {0} ", query.PageSize * query.PageIndex);
                        }
                    }
                    else
                    {
                        // Without paging only the first PageSize rows are taken and no count is
                        // requested; the total is then the number of rows read.
                        sqlPopulate.AppendFormat(" Top {0} ", query.PageSize);
                        returnRecordCount = false;

                    }

                    sqlCount.Append(" COUNT (T.CommendID) ");
                    sqlPopulate.Append(" T.CommendID ");

                    StringBuilder sqlFromClause = new StringBuilder();
                    // WHERE 1 = 1 lets each condition below be appended with a leading AND,
                    // whether or not an earlier condition was added.
                    StringBuilder sqlWhereClause = new StringBuilder(" WHERE 1 = 1 ");
                    StringBuilder sqlOrderClause = new StringBuilder(" ORDER BY ");

                    sqlFromClause.AppendFormat(" from {0}.pribenix_ClubCommendBookmarks T ", databaseOwner);

                    if (query.ClubID > 0)
                    {
                        sqlWhereClause.AppendFormat(" and T.ClubID = {0} ", query.ClubID);
                    }

                    // A null IsEssential adds no filter on that column.
                    if (query.IsEssential.HasValue)
                    {
                        if (query.IsEssential.Value)
                        {
                            sqlWhereClause.AppendFormat(" AND T.IsEssential =1 ");
                        }
                        else
                        {
                            sqlWhereClause.AppendFormat(" AND T.IsEssential =0 ");
                        }
                    }

                    // SpecialOrder is always filtered, so only rows with exactly the query's
                    // SpecialOrder value match.
                    sqlWhereClause.AppendFormat(" AND T.SpecialOrder = {0}", query.SpecialOrder);

                    if (query.AuditingStatus.HasValue)
                    {
                        sqlWhereClause.AppendFormat(" AND T.AuditingStatus = {0}", (int)query.AuditingStatus.Value);
                    }

                    if (query.AuthorUserID > 0)
                    {
                        sqlWhereClause.AppendFormat(" AND T.AuthorUserID= {0} ", query.AuthorUserID);
                    }

                    if (query.ClubApplicationCommendStatus.HasValue)
                    {
                        sqlWhereClause.AppendFormat(" AND T.ClubApplicationCommendStatus= {0} ", (int)query.ClubApplicationCommendStatus.Value);
                    }

                    if (query.CommendID > 0)
                    {
                        sqlWhereClause.AppendFormat(" AND T.CommendID= {0} ", query.CommendID);
                    }

                    if (query.ThreadID > 0)
                    {
                        sqlWhereClause.AppendFormat(" AND T.ThreadID={0} ", query.ThreadID);
                    }

                    if (query.CommenderUserID > 0)
                    {
                        sqlWhereClause.AppendFormat(" AND T.CommenderUserID= {0} ", query.CommenderUserID);
                    }

                    if (!string.IsNullOrEmpty(query.Subject))
                    {
                        // Single quotes are doubled to form a valid SQL string literal. No
                        // wildcards are added, so LIKE matches the whole subject unless the value
                        // itself contains % or _.
                        sqlWhereClause.AppendFormat(" AND T.Subject like '{0}' ", query.Subject.Replace("'", "''"));
                    }


                    ClubApplicationCommendSortBy sortBy = query.SortBy;
                    // Every SortBy value falls to the default branch, so results are always
                    // ordered by CommendedDate.
                    switch (sortBy)
                    {
                        default:
                            sqlOrderClause.Append(" T.CommendedDate ");
                            break;

                    }

                    // Ascending adds nothing here and relies on SQL's default ascending order.
                    if (query.SortOrder == Common.SortOrder.Descending)
                    {
                        sqlOrderClause.Append(" desc ");
                    }

                    // The count gets the same FROM and WHERE but no ORDER BY; only the select is
                    // ordered.
                    sqlCount.Append(sqlFromClause.ToString());
                    sqlCount.Append(sqlWhereClause.ToString());

                    sqlPopulate.Append(sqlFromClause.ToString());
                    sqlPopulate.Append(sqlWhereClause.ToString());
                    sqlPopulate.Append(sqlOrderClause.ToString());

                    sqlComm.Parameters.Add("@SqlPopulate", System.Data.SqlDbType.NText).Value = sqlPopulate.ToString();
                    sqlComm.Parameters.Add("@sqlCount", System.Data.SqlDbType.NText).Value = sqlCount.ToString();
                    sqlComm.Parameters.Add("@returnRecordCount", System.Data.SqlDbType.Bit).Value = returnRecordCount;
                    // PageIndex is one-based in the query and is sent zero-based, so page 1
                    // becomes 0.
                    sqlComm.Parameters.Add("@PageIndex", System.Data.SqlDbType.Int).Value = query.PageIndex - 1;
                    sqlComm.Parameters.Add("@PageSize", System.Data.SqlDbType.Int).Value = query.PageSize;

                    PagingDataSet<ClubApplicationCommend> instance = new PagingDataSet<ClubApplicationCommend>();

                    sqlConn.Open();

                    using (SqlDataReader reader = sqlComm.ExecuteReader(CommandBehavior.CloseConnection))
                    {
                        while (reader.Read())
                        {
                            instance.Records.Add(ClubCommendDataProvider.PopulateClubApplicationCommend(reader));
                        }

                        // The count arrives as a second result set. If that set is missing or
                        // empty, TotalRecords keeps the value the new PagingDataSet started with.
                        if (returnRecordCount)
                        {
                            if (reader.NextResult() && reader.Read())
                            {
                                instance.TotalRecords = Convert.ToInt32(reader[0]);
                            }

                            // The total is capped at MaxRecords, in line with the Top limit on the
                            // select. For example, with MaxRecords 100 and 250 matching rows,
                            // TotalRecords becomes 100.
                            if (query.MaxRecords > 0 && instance.TotalRecords > query.MaxRecords)
                            {
                                instance.TotalRecords = query.MaxRecords;
                            }
                        }
                        else
                        {
                            instance.TotalRecords = instance.Records.Count;
                        }

                        reader.Close();
                    }

                    sqlConn.Close();

                    // The one-based page number and page size from the query are stored on the
                    // result, not the zero-based value sent to the procedure.
                    instance.PageIndex = query.PageIndex;
                    instance.PageSize = query.PageSize;

                    return instance;
                }
            }
        }
    }
}

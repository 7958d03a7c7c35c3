/*
 * Stores and reads recommendations of blog threads to clubs in SQL Server through stored
 * procedures named under the databaseOwner schema. Each method gets a new, unopened connection
 * from GetSqlConnection, fills a SqlCommand, and opens the connection only after every parameter
 * is set. Create, update and delete share one procedure, told apart by @Action. A single record
 * comes from a Get procedure. Lists are built as two SQL texts, a count and a populate statement,
 * and passed to a paging procedure. Rows become ClubApplicationCommend objects through
 * PopulateClubApplicationCommend.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using System.Text;
using DalroNia.Club;
using DalroNia.Common;


namespace DalroNia.Blog
{
    public class SqlBlogClubCommendDataProvider : BlogThreadClubCommendDataProvider
    {

        #region  Private Fields
        /// <summary>
        /// Prefixes every procedure and table name, so "dbo" gives
        /// dbo.pribenix_ClubCommendBlogThread_Get; the constructor replaces this default.
        /// </summary>
        private string databaseOwner = "dbo";
        /// <summary>
        /// Read each time GetSqlConnection runs, so a change through ConnectionString affects only
        /// connections created afterwards.
        /// </summary>
        private string connectionString = null;

        #endregion

        /// <summary>
        /// custom constuct
        /// </summary>
        /// <param name="databaseOwner"></param>
        /// <param name="connectionString"></param>
        public SqlBlogClubCommendDataProvider(string databaseOwner, string connectionString)
        {
            this.connectionString = connectionString;
            this.databaseOwner = databaseOwner;
           
        }

        #region  Get a GetSqlConnection

        /// <summary>
        /// Only constructs the connection and does not contact the server, so an unreachable server
        /// fails later at Open. Any exception from the constructor, such as a malformed connection
        /// string, is rethrown as a PRIBENIXException of type SqlConnectionFail.
        /// </summary>
        private SqlConnection GetSqlConnection()
        {
            try
            {
                return new SqlConnection(this.ConnectionString);
            }
            catch
            {
                throw new PRIBENIXException(ExceptionType.SqlConnectionFail, "SQL Connection String is invalid.");

            }
        }

        #endregion

        #region public Properties
        public string ConnectionString
        {
            get { return connectionString; }
            set { connectionString = value; }
        }



        #endregion

        #region  Thread  Commend To Club
        /// <summary>
        /// operate Thread Commend on Club
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="action"></param>
        public override void OperateApplicationThreadToClub(ClubApplicationCommend entity, DataProviderAction action)
        {
            using (SqlConnection connection = GetSqlConnection())
            {
                // The same procedure serves all three actions; @Action carries the
                // DataProviderAction value as an int.
                SqlCommand cmd = new SqlCommand( databaseOwner + ".pribenix_ClubCommendBlogThread_CreateUpdateDelete", connection);
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.Parameters.Add("@Action", SqlDbType.Int).Value = (int)action;

                // On Create, @CommendID is an output parameter that the procedure fills with the
                // new id. For update and delete, the entity's existing CommendID selects the row.
                if (action == DataProviderAction.Create)
                {
                    cmd.Parameters.Add("@CommendID", SqlDbType.Int).Direction = ParameterDirection.Output;
                }
                else
                {
                    cmd.Parameters.Add("@CommendID", SqlDbType.Int).Value = entity.CommendID;
                }
                cmd.Parameters.Add("@ThreadID", SqlDbType.Int).Value = entity.ThreadID;
                cmd.Parameters.Add("@ClubID", SqlDbType.Int).Value = entity.ClubID;
                cmd.Parameters.Add("@Commender", SqlDbType.NVarChar, 256).Value = entity.Commender;
                cmd.Parameters.Add("@CommenderUserID", SqlDbType.Int).Value = entity.CommenderUserID;
                cmd.Parameters.Add("@Author", SqlDbType.NVarChar, 256).Value = entity.Author;
                cmd.Parameters.Add("@AuthorUserID", SqlDbType.Int).Value = entity.AuthorUserID;
                cmd.Parameters.Add("@Subject", SqlDbType.NVarChar).Value = entity.Subject;
                cmd.Parameters.Add("@IsEssential", SqlDbType.Bit).Value = entity.IsEssential;
                cmd.Parameters.Add("@SpecialOrder", SqlDbType.Int).Value = entity.SpecialOrder;
                cmd.Parameters.Add("@ClubApplicationCommendStatus", SqlDbType.Int).Value = entity.ClubApplicationCommendStatus;
                cmd.Parameters.Add("@AuditingStatus", SqlDbType.Int).Value = entity.AuditingStatus;
                // Extended properties travel as two parallel NText strings, one holding the keys
                // and one the values, taken from the entity's SerializerData.
                SerializerData sdata = entity.GetSerializerData();
                cmd.Parameters.Add("@PropertyNames", SqlDbType.NText).Value = sdata.Keys;
                cmd.Parameters.Add("@PropertyValues", SqlDbType.NText).Value = sdata.Values;
                
                connection.Open();
                cmd.ExecuteNonQuery();
                connection.Close();
                // The output value is readable only after ExecuteNonQuery and is written back so
                // the caller's entity carries its new id. If the procedure leaves it NULL,
                // Convert.ToInt32 throws InvalidCastException.
                if (action == DataProviderAction.Create)
                {
                    entity.CommendID =Convert.ToInt32(cmd.Parameters["@CommendID"].Value);
                }
            }
        }
        /// <summary>
        /// delete Thread Commend 
        /// </summary>
        /// <param name="conmmendID"></param>
        public override void DeleteApplicationThreadToClub(int conmmendID)
        {
            using (SqlConnection connection = GetSqlConnection())
            {
                // Reuses the create/update/delete procedure but passes only @Action and
                // @CommendID. SQL Server accepts the call only if the procedure gives its other
                // parameters defaults.
                SqlCommand cmd = new SqlCommand(databaseOwner + ".pribenix_ClubCommendBlogThread_CreateUpdateDelete", connection);

                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("@Action", SqlDbType.Int).Value = (int)DataProviderAction.Delete;
                cmd.Parameters.Add("@CommendID", SqlDbType.Int).Value = conmmendID;
               
                connection.Open();
                cmd.ExecuteNonQuery();
                connection.Close();
            }

        }

        /// <summary>
        /// get one
        /// </summary>
        /// <param name="commendID"></param>
        /// <returns></returns>
        public override ClubApplicationCommend GetApplicationCommend(int commendID)
        {
            using (SqlConnection connection = GetSqlConnection())
            {
                //init data from store procedure
                SqlCommand cmd = new SqlCommand(databaseOwner +".pribenix_ClubCommendBlogThread_Get", connection);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("@CommendID", SqlDbType.Int).Value =commendID;


                // Stays null when no row matches, so an unknown id returns null rather than
                // throwing.
                ClubApplicationCommend s = null;
                connection.Open();
                // CloseConnection makes disposing the reader close the connection. SingleRow lets
                // the provider stop after the first row. The later connection.Close is harmless on
                // an already closed connection.
                using (SqlDataReader reader = cmd.ExecuteReader(CommandBehavior.CloseConnection | CommandBehavior.SingleRow))
                {
                    if (reader.Read())
                    {
                        s = PopulateClubApplicationCommend(reader);
                    }
                    reader.Close();
                }
                connection.Close();
                return s;
            }
        }


        /// <summary>
        /// get  BlogThread Commends
        /// </summary>
        public override PagingDataSet<ClubApplicationCommend> GetApplicationCommends(ClubApplicationCommendQuery query)
        {

            using (SqlConnection connection = GetSqlConnection())
            {
                using (SqlCommand cmd = new SqlCommand( databaseOwner + ".pribenix_ClubCommendBlogThreads_Get", connection))
                {
                    cmd.CommandType = CommandType.StoredProcedure;

                    // A total count is requested only when paging is on; the non-paged branch
                    // below clears this flag.
                    bool returnRecordCount = true;
                    // Both statements run at READ UNCOMMITTED, so they take no shared locks and
                    // may see uncommitted rows.
                    StringBuilder sqlCount = new StringBuilder("SET Transaction Isolation Level Read UNCOMMITTED select ");
                    StringBuilder sqlPopulate = new StringBuilder("SET Transaction Isolation Level Read UNCOMMITTED select ");

                    // With paging and MaxRecords above zero, TOP is MaxRecords. Otherwise it is
                    // PageSize times PageIndex, so page 3 of 20 gives TOP 60, enough rows to reach
                    // the end of that page. Without paging, TOP is PageSize and no count is taken.
                    if (query.EnablePaging)
                    {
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
                        sqlPopulate.AppendFormat(" Top {0} ", query.PageSize);
                        returnRecordCount = false;
                    }

                    sqlCount.Append(" COUNT (T.CommendID) ");
                    // The populate text selects only CommendID. The stored procedure receives it
                    // along with the page index and size and returns the rows that the reader maps
                    // below.
                    sqlPopulate.Append(" T.CommendID ");

                    StringBuilder sqlFrom = new StringBuilder();
                    sqlFrom.AppendFormat(" from {0}.pribenix_ClubCommendBlogThreads T ", databaseOwner);

                    // The always-true start lets every optional filter be appended with AND,
                    // whichever filters are present.
                    StringBuilder sqlWhere = new StringBuilder(" WHERE 1 = 1 ");
                    StringBuilder sqlOrederBy = new StringBuilder(" ORDER BY ");

                    // The integer filters are formatted directly into the text, and a value of
                    // zero or less means no filter on that column.
                    if (query.ClubID > 0)
                    {
                        sqlWhere.AppendFormat(" and T.ClubID = {0} ", query.ClubID);
                    }
                    if (query.IsEssential.HasValue)
                    {
                        if (query.IsEssential.Value)
                        {
                            sqlWhere.AppendFormat(" AND T.IsEssential =1 ");
                        }
                        else
                        {
                            sqlWhere.AppendFormat(" AND T.IsEssential =0 ");
                        }
                    }

                    // Unlike the other filters, SpecialOrder is always applied, so a query limits
                    // results to exactly its SpecialOrder value, 0 included.
                    sqlWhere.AppendFormat(" AND T.SpecialOrder = {0}", query.SpecialOrder);

                    if (query.AuditingStatus.HasValue)
                    {
                        sqlWhere.AppendFormat(" AND T.AuditingStatus = {0}",(int)query.AuditingStatus.Value);
                    }

                    if (query.AuthorUserID > 0)
                    {
                        sqlWhere.AppendFormat(" AND T.AuthorUserID= {0} ", query.AuthorUserID);
                    }
                    if (query.ClubApplicationCommendStatus.HasValue)
                    {
                        sqlWhere.AppendFormat(" AND T.ClubApplicationCommendStatus= {0} ", (int)query.ClubApplicationCommendStatus.Value);
                    }
                    if (query.CommendID > 0)
                    {
                        sqlWhere.AppendFormat(" AND T.CommendID= {0} ", query.CommendID);
                    }

                    if (query.ThreadID > 0)
                    {
                        sqlWhere.AppendFormat(" AND T.ThreadID={0} ", query.ThreadID);
                    }
                    if (query.CommenderUserID > 0)
                    {
                        sqlWhere.AppendFormat(" AND T.CommenderUserID= {0} ", query.CommenderUserID);
                    }
                    if (!string.IsNullOrEmpty(query.Subject))
                    {
                        // Single quotes are doubled to keep the value inside the literal, so
                        // O'Neil becomes 'O''Neil'. No wildcards are added, so LIKE matches the
                        // whole subject unless the caller supplies % or _.
                        sqlWhere.AppendFormat(" AND T.Subject like '{0}' ", query.Subject.Replace("'", "''"));
                    }

                    // Every SortBy value, AuditingDate or any other, orders by T.CommendedDate.
                    switch (query.SortBy)
                    {
                        case ClubApplicationCommendSortBy.AuditingDate:

                            sqlOrederBy.Append(" T.CommendedDate ");
                            break;
                        default:
                            sqlOrederBy.Append(" T.CommendedDate ");
                            break;
                    }

                    // Without "desc", SQL Server sorts ascending.
                    if (query.SortOrder == Common.SortOrder.Descending)
                    {
                        sqlOrederBy.Append(" desc ");
                    }

                    // The count shares FROM and WHERE with the populate text but has no ORDER BY
                    // or TOP, so it counts every matching row.
                    sqlCount.Append(sqlFrom.ToString());
                    sqlCount.Append(sqlWhere.ToString());

                    sqlPopulate.Append(sqlFrom.ToString());
                    sqlPopulate.Append(sqlWhere.ToString());
                    sqlPopulate.Append(sqlOrederBy.ToString());


                    cmd.Parameters.Add("@SqlPopulate", SqlDbType.NText).Value = sqlPopulate.ToString();
                    cmd.Parameters.Add("@sqlCount", SqlDbType.NText).Value = sqlCount.ToString();
                    cmd.Parameters.Add("@returnRecordCount", SqlDbType.Bit).Value = returnRecordCount;
                    // The query's PageIndex is 1-based and the procedure expects it 0-based, so
                    // page 1 is sent as 0.
                    cmd.Parameters.Add("@PageIndex", SqlDbType.Int).Value = query.PageIndex - 1;
                    cmd.Parameters.Add("@PageSize", SqlDbType.Int).Value = query.PageSize;

                    PagingDataSet<ClubApplicationCommend> list = new PagingDataSet<ClubApplicationCommend>();
                    connection.Open();
                    using (SqlDataReader reader = cmd.ExecuteReader(CommandBehavior.CloseConnection))
                    {

                        // The first result set holds the records, and the second, when requested,
                        // holds the count.
                        while (reader.Read())
                            list.Records.Add(PopulateClubApplicationCommend(reader));

                        if (returnRecordCount)
                        {
                            // If the procedure returns no second result or it is empty,
                            // TotalRecords keeps its initial value.
                            if (reader.NextResult() && reader.Read())
                            {
                                list.TotalRecords = Convert.ToInt32(reader[0]);
                            }

                            // Caps the total at the TOP limit used above: MaxRecords 100 with 250
                            // matches reports 100.
                            if (query.MaxRecords > 0 && list.TotalRecords > query.MaxRecords)
                            {
                                list.TotalRecords = query.MaxRecords;
                            }
                        }
                        else
                        {
                            // Without paging no count query runs, so the total is simply the
                            // number of rows returned, at most PageSize.
                            list.TotalRecords = list.Records.Count;
                        }

                        reader.Close();

                    }
                    connection.Close();
                    // The returned set echoes the caller's 1-based page index, not the 0-based
                    // value sent to the procedure.
                    list.PageIndex = query.PageIndex;
                    list.PageSize = query.PageSize;

                    return list;
                }
            }
        }

        #endregion

    }
}

/*
 * Stores photo club commends in SQL Server through stored procedures whose names are prefixed with
 * the database owner. Create, update and delete all go to one procedure, told apart by an @Action
 * integer, and Create reads the new CommendID back into the entity. Single-row reads and paged
 * reads go to two separate get procedures. A paged read builds a count statement and a select
 * statement as text from the query object, passes both with paging values to its procedure, then
 * reads the records and, optionally, a total from a second result set. Each method opens its own
 * connection from the stored connection string and disposes of it before returning.
 */
using System;
using System.Configuration.Provider;
using System.Data;
using System.Data.SqlClient;
using System.Text;


using DalroNia;

using DalroNia.Configuration;
using DalroNia.Common;
using DalroNia.Club;


namespace DalroNia.Gallery
{
	public class SqlPhotoClubCommendDataProvider : PhotoClubCommendDataProvider
	{
		#region private members

		#region  Variables
		/// <summary>
		/// Schema prefix joined to each procedure name and to the table name in the paged query;
		/// the constructor overwrites this default.
		/// </summary>
		private string databaseOwner = "dbo";
		private string connectionString = null;
		#endregion

		#region Constructors/destructors

		/// <summary>
		/// Both values are stored as given; nothing is checked until GetSqlConnection builds a
		/// connection.
		/// </summary>
		public SqlPhotoClubCommendDataProvider(string databaseOwner, string connectionString)
		{
			this.connectionString = connectionString;
			this.databaseOwner = databaseOwner;
		}

        private SqlConnection GetSqlConnection()
		{
			try
			{
				// The SqlConnection constructor throws ArgumentException on a malformed string;
				// the catch replaces any such failure with a PRIBENIXException carrying a fixed
				// message.
				return new SqlConnection(ConnectionString);
			}
			catch
			{
				throw new PRIBENIXException(ExceptionType.Default, "SQL Connection String is invalid.");
			}
		}

		#endregion

        #endregion

        #region Properties
        public string ConnectionString
		{
			get
			{
				return this.connectionString;
			}
			set
			{
				// A new value affects only connections created afterwards.
				this.connectionString = value;
			}
		}

        #endregion

        #region Override Methods
        public override void OperateApplicationThreadToClub(ClubApplicationCommend entity, DataProviderAction action)
        {
            using (SqlConnection conn = GetSqlConnection())
            {
                // The single create/update/delete procedure; @Action selects what it does.
                SqlCommand cmd = new SqlCommand(databaseOwner + ".pribenix_ClubCommendPhoto_CreateUpdateDelete", conn);
                cmd.CommandType = CommandType.StoredProcedure;

                // The procedure receives the enum's integer value.
                cmd.Parameters.Add("@Action", SqlDbType.Int).Value = (int)action;

                // On Create the ID is an output parameter that the procedure fills; every other
                // action sends the entity's existing ID.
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
                
                // Extended properties go to the procedure as two NText strings, keys and values,
                // taken from the entity's serializer data.
                SerializerData serialize = entity.GetSerializerData();
                cmd.Parameters.Add("@PropertyNames", SqlDbType.NText).Value = serialize.Keys;
                cmd.Parameters.Add("@PropertyValues", SqlDbType.NText).Value = serialize.Values;

                conn.Open();
                cmd.ExecuteNonQuery();
                conn.Close();

                if (action == DataProviderAction.Create)
                {
                    // Read only after ExecuteNonQuery, because output values are set when the
                    // command completes; Convert.ToInt32 throws if the procedure leaves the value
                    // DBNull.
                    entity.CommendID = Convert.ToInt32(cmd.Parameters["@CommendID"].Value);
                }
            }
        }

        /// <summary>
        /// Deletes the application thread commended to a club.
        /// </summary>
        /// <param name="conmmendID">The commend ID.</param>
        public override void DeleteApplicationThreadToClub(int conmmendID)
        {
            using (SqlConnection conn = GetSqlConnection())
            {
                // Uses the same procedure as OperateApplicationThreadToClub but sends only @Action
                // and @CommendID; no other parameters are added.
                SqlCommand cmd = new SqlCommand(databaseOwner + ".pribenix_ClubCommendPhoto_CreateUpdateDelete", conn);
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.Parameters.Add("@Action", SqlDbType.Int).Value = (int)DataProviderAction.Delete;
                cmd.Parameters.Add("@CommendID", SqlDbType.Int).Value = conmmendID;

                conn.Open();
                cmd.ExecuteNonQuery();
                conn.Close();
            }
        }

        public override ClubApplicationCommend GetApplicationCommend(int commendID)
        {
            using (SqlConnection conn = GetSqlConnection())
            {
                SqlCommand cmd = new SqlCommand(databaseOwner + ".pribenix_ClubCommendPhoto_Get", conn);
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.Parameters.Add("@CommendID", SqlDbType.Int).Value = commendID;

                ClubApplicationCommend entity = null;

                conn.Open();
                // SingleRow asks for at most one row, and CloseConnection closes the connection
                // together with the reader, so the later Close calls repeat work already done.
                using (SqlDataReader reader = cmd.ExecuteReader(CommandBehavior.SingleRow | CommandBehavior.CloseConnection))
                {
                    // With no row, entity stays null and is returned as null.
                    if (reader.Read())
                    {
                        entity = PopulateClubApplicationCommend(reader);
                        
                    }

                    reader.Close();
                }

                conn.Close();

                return entity;
            } 
        }

        public override PagingDataSet<ClubApplicationCommend> GetApplicationCommends(ClubApplicationCommendQuery query)
        {
            using (SqlConnection conn = GetSqlConnection())
            {
                using (SqlCommand cmd = new SqlCommand(databaseOwner + ".pribenix_ClubCommendPhotos_Get", conn))
                {
                    cmd.CommandType = CommandType.StoredProcedure;

                    // Set to false below when paging is off; no total is fetched in that case.
                    bool returnRecordCount = true;

                    // Both statements begin by setting READ UNCOMMITTED, so they read without
                    // waiting on locks held by other transactions and may see uncommitted rows.
                    StringBuilder sqlCount = new StringBuilder("SET Transaction Isolation Level Read UNCOMMITTED select ");
                    StringBuilder sqlPopulate = new StringBuilder("SET Transaction Isolation Level Read UNCOMMITTED select ");

                    if (query.EnablePaging)
                    {
                        // With paging on, the select is capped at MaxRecords when that is
                        // positive, otherwise at PageSize times PageIndex: PageSize 20 and
                        // PageIndex 3 give TOP 60, which is enough rows to reach the end of page
                        // 3.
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
                        // With paging off, only the first PageSize rows are selected.
                        sqlPopulate.AppendFormat(" Top {0} ", query.PageSize);
                        returnRecordCount = false;
                    }

                    sqlCount.Append(" COUNT (T.CommendID) ");
                    // The select lists only CommendID; PopulateClubApplicationCommend maps
                    // whatever rows the procedure returns.
                    sqlPopulate.Append(" T.CommendID ");

                    StringBuilder sqlCommon = new StringBuilder();
                    sqlCommon.AppendFormat(" from {0}.pribenix_ClubCommendPhotos T ", databaseOwner);

                    // WHERE 1 = 1 lets every filter below start with AND, whether or not any other
                    // filter was added.
                    StringBuilder sqlWhere = new StringBuilder(" WHERE 1 = 1 ");
                    StringBuilder sqlOrder = new StringBuilder(" ORDER BY ");

                    // Numeric filters apply only when above 0, so 0 means no filter on that
                    // column.
                    if (query.ClubID > 0)
                    {
                        sqlWhere.AppendFormat(" and T.ClubID = {0} ", query.ClubID);
                    }

                    // A null IsEssential adds no filter; true and false become the bit values 1
                    // and 0.
                    if (query.IsEssential != null)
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

                    // SpecialOrder has no skip condition, so it is always filtered on, even at its
                    // default value.
                    sqlWhere.AppendFormat(" AND T.SpecialOrder = {0}", query.SpecialOrder);

                    // Enum filters are written as their integer values and apply only when the
                    // nullable has a value.
                    if (query.AuditingStatus != null)
                    {
                        sqlWhere.AppendFormat(" AND T.AuditingStatus = {0}", (int)query.AuditingStatus.Value);
                    }

                    if (query.AuthorUserID > 0)
                    {
                        sqlWhere.AppendFormat(" AND T.AuthorUserID= {0} ", query.AuthorUserID);
                    }

                    if (query.ClubApplicationCommendStatus != null)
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
                        // Single quotes are doubled so the text stays inside the literal; no
                        // wildcards are added, so the caller supplies any % or _ in the LIKE
                        // pattern.
                        sqlWhere.AppendFormat(" AND T.Subject like '{0}' ", query.Subject.Replace("'", "''"));
                    }

                    // Every sort value, including unlisted ones, orders by CommendedDate.
                    switch (query.SortBy)
                    {
                        case ClubApplicationCommendSortBy.CommendedDate:
                        default:
                            sqlOrder.Append(" T.CommendedDate ");
                            break;
                    }

                    // Ascending unless Descending is requested.
                    if (query.SortOrder == DalroNia.Common.SortOrder.Descending)
                    {
                        sqlOrder.Append(" desc ");
                    }

                    // The count statement gets the FROM and WHERE parts but no ORDER BY; only the
                    // select is ordered.
                    sqlCount.Append(sqlCommon.ToString());
                    sqlCount.Append(sqlWhere.ToString());

                    sqlPopulate.Append(sqlCommon.ToString());
                    sqlPopulate.Append(sqlWhere.ToString());
                    sqlPopulate.Append(sqlOrder.ToString());

                    // Both statements are passed as text parameters, and the procedure runs them
                    // and pages the select's rows.
                    cmd.Parameters.Add("@SqlPopulate", SqlDbType.NText).Value = sqlPopulate.ToString();
                    cmd.Parameters.Add("@sqlCount", SqlDbType.NText).Value = sqlCount.ToString();

                    cmd.Parameters.Add("@returnRecordCount", SqlDbType.Bit).Value = returnRecordCount;
                    // The procedure gets a zero-based index: PageIndex 3 is sent as 2, while the
                    // returned dataset keeps 3.
                    cmd.Parameters.Add("@PageIndex", SqlDbType.Int).Value = query.PageIndex - 1;
                    cmd.Parameters.Add("@PageSize", SqlDbType.Int).Value = query.PageSize;

                    PagingDataSet<ClubApplicationCommend> pagingDataSet = new PagingDataSet<ClubApplicationCommend>();

                    conn.Open();
                    using (SqlDataReader reader = cmd.ExecuteReader(CommandBehavior.CloseConnection))
                    {
                        // The first result set supplies the records.
                        while (reader.Read())
                        {
                            pagingDataSet.Records.Add(PopulateClubApplicationCommend(reader));
                        }

                        if (returnRecordCount)
                        {
                            // The total comes from the first column of the second result set; if
                            // that set is missing or empty, TotalRecords keeps its initial value.
                            if (reader.NextResult() && reader.Read())
                            {
                                pagingDataSet.TotalRecords = Convert.ToInt32(reader[0]);
                            }

                            // A total above a positive MaxRecords is capped: 500 matches with
                            // MaxRecords 100 are reported as 100.
                            if (query.MaxRecords > 0 && pagingDataSet.TotalRecords > query.MaxRecords)
                            {
                                pagingDataSet.TotalRecords = query.MaxRecords;
                            }
                        }
                        else
                        {
                            // Without a count query, the total is simply the number of rows read,
                            // which is at most PageSize.
                            pagingDataSet.TotalRecords = pagingDataSet.Records.Count;
                        }

                        reader.Close();
                    }
                    conn.Close();

                    pagingDataSet.PageIndex = query.PageIndex;
                    pagingDataSet.PageSize = query.PageSize;

                    return pagingDataSet;
                }
            } 
        }
        #endregion
       
    }
}

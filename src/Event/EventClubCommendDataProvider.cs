/*
 * Provides database access for club commendations in the event module. The abstract type builds
 * one provider in its static constructor from the configured provider settings, and Instance hands
 * that provider out. The SQL subclass gives each call its own connection. Create, update and
 * delete all go through one stored procedure, and a single commendation is read through a second
 * procedure. For lists, the SELECT and COUNT statements are built as text in C# and passed to a
 * paging procedure. That procedure returns the rows and, when asked, a total count in a second
 * result set.
 */
using System;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using DalroNia.Configuration;
using DalroNia;
using DalroNia.Common;
using DalroNia.Club;
using DalroNia.Event;

namespace DalroNia.Event
{
    public abstract class EventClubCommendDataProvider : ClubCommendDataProvider
    {
        public static readonly string EventClubCommendDataProviderName = "EventClubCommendDataProvider";

        /// <summary>
        /// Holds the one provider built by the static constructor. It stays null if the configured
        /// type is not SqlEventClubCommendDataProvider, because the as-cast then yields null.
        /// </summary>
        private static SqlEventClubCommendDataProvider _defaultInstance = null;
        /// <summary>
        /// Runs once, before the type is first used, so Instance only returns the stored provider
        /// and never looks anything up itself.
        /// </summary>
        static EventClubCommendDataProvider()
        {
            CreateDefaultCommonProvider();

        }
        public static EventClubCommendDataProvider Instance()
        {
            return _defaultInstance;
        }

        /// <summary>
        /// Reads the provider entry keyed by EventClubCommendDataProviderName from PRIBENIXConfig
        /// and lets DataProviders.CreateInstance build the object from it.
        /// </summary>
        private static void CreateDefaultCommonProvider()
        {
            PRIBENIXConfig gsc = PRIBENIXConfig.Instance();
            Provider settings = gsc.Providers[EventClubCommendDataProviderName];
            _defaultInstance = DataProviders.CreateInstance(settings) as SqlEventClubCommendDataProvider;
        }


    }

    public class SqlEventClubCommendDataProvider : EventClubCommendDataProvider
    {
        private string databaseOwner = "dbo";
        private string connectionString = null;

        /// <summary>
        /// databaseOwner becomes the prefix of every stored procedure and table name, and it
        /// replaces the "dbo" field default.
        /// </summary>
        public SqlEventClubCommendDataProvider(string databaseOwner, string connectionString)
        {
            this.connectionString = connectionString;
            this.databaseOwner = databaseOwner;
        }

        /// <summary>
        /// Any exception from the SqlConnection constructor is replaced by a General
        /// PRIBENIXException, which drops the original details. The connection is returned
        /// unopened.
        /// </summary>
        private SqlConnection GetSqlConnection()
        {
            try
            {
                return new SqlConnection(ConnectionString);
            }
            catch
            {
                throw new PRIBENIXException(ExceptionType.General, "SQL Connection String is invalid.");
            }
        }

        public string ConnectionString
        {
            get { return connectionString; }
            set { connectionString = value; }
        }

        public override void OperateApplicationThreadToClub(ClubApplicationCommend entity, DataProviderAction action)
        {
            using (SqlConnection sqlConnection = GetSqlConnection())
            {
                SqlCommand sqlCommand = new SqlCommand(this.databaseOwner + ".pribenix_ClubCommendEvent_CreateUpdateDelete", sqlConnection);
                sqlCommand.CommandType = CommandType.StoredProcedure;
                sqlCommand.Parameters.Add("@Action", SqlDbType.Int).Value = (int)action;
                // On create, the database generates the ID and sends it back through the output
                // parameter. Otherwise the entity's existing CommendID selects the row.
                if (action == DataProviderAction.Create)
                {
                    sqlCommand.Parameters.Add("@CommendID", SqlDbType.Int).Direction = ParameterDirection.Output;
                }
                else
                {
                    sqlCommand.Parameters.Add("@CommendID", SqlDbType.Int).Value = entity.CommendID;
                }
                sqlCommand.Parameters.Add("@ThreadID", SqlDbType.Int).Value = entity.ThreadID;
                sqlCommand.Parameters.Add("@ClubID", SqlDbType.Int).Value = entity.ClubID;
                
                sqlCommand.Parameters.Add("@Commender", SqlDbType.NVarChar, 256).Value = entity.Commender;
                sqlCommand.Parameters.Add("@CommenderUserID", SqlDbType.Int).Value = entity.CommenderUserID;

                sqlCommand.Parameters.Add("@Author", SqlDbType.NVarChar, 256).Value = entity.Author;
                sqlCommand.Parameters.Add("@AuthorUserID", SqlDbType.Int).Value = entity.AuthorUserID;

                sqlCommand.Parameters.Add("@Subject", SqlDbType.NVarChar).Value = entity.Subject;
                sqlCommand.Parameters.Add("@IsEssential", SqlDbType.Bit).Value = entity.IsEssential;
                sqlCommand.Parameters.Add("@SpecialOrder", SqlDbType.Int).Value = entity.SpecialOrder;
                sqlCommand.Parameters.Add("@ClubApplicationCommendStatus", SqlDbType.Int).Value = entity.ClubApplicationCommendStatus;
                sqlCommand.Parameters.Add("@AuditingStatus", SqlDbType.Int).Value = entity.AuditingStatus;
  
                // Properties that have no column of their own travel as the serializer's key and
                // value strings, in two NText parameters.
                SerializerData sData = entity.GetSerializerData();
                sqlCommand.Parameters.Add("@PropertyNames", SqlDbType.NText).Value = sData.Keys;
                sqlCommand.Parameters.Add("@PropertyValues", SqlDbType.NText).Value = sData.Values;

                sqlConnection.Open();
                sqlCommand.ExecuteNonQuery();
                sqlConnection.Close();
                // An output parameter can only be read after execution, so the new ID is copied
                // onto the entity here; a created row numbered 42 leaves entity.CommendID at 42.
                if (action == DataProviderAction.Create)
                {
                    entity.CommendID = Convert.ToInt32(sqlCommand.Parameters["@CommendID"].Value);
                }
            }
        }

        public override void DeleteApplicationThreadToClub(int conmmendID)
        {
            using (SqlConnection sqlConnection = GetSqlConnection())
            {
                SqlCommand sqlCommand = new SqlCommand(this.databaseOwner + ".pribenix_ClubCommendEvent_CreateUpdateDelete", sqlConnection);
                sqlCommand.CommandType = CommandType.StoredProcedure;
                sqlCommand.Parameters.Add("@Action", SqlDbType.Int).Value = (int)DataProviderAction.Delete;
                sqlCommand.Parameters.Add("@CommendID", SqlDbType.Int).Value = conmmendID;
                sqlConnection.Open();
                sqlCommand.ExecuteNonQuery();
                sqlConnection.Close();
            }
        }


        /// <summary>
        /// Returns null when the procedure yields no row; otherwise the base class's
        /// PopulateClubApplicationCommend maps the first row.
        /// </summary>
        public override DalroNia.Club.ClubApplicationCommend GetApplicationCommend(int commendID)
        {
            using (SqlConnection sqlConnection = GetSqlConnection())
            {
                SqlCommand sqlCommand = new SqlCommand(this.databaseOwner + ".pribenix_ClubCommendEvent_Get", sqlConnection);

                sqlCommand.CommandType = CommandType.StoredProcedure;
                sqlCommand.Parameters.Add("@CommendID", SqlDbType.Int).Value = commendID;

                DalroNia.Club.ClubApplicationCommend commend = null;
                sqlConnection.Open();
                // CloseConnection makes closing the reader close the connection too, so the later
                // Close call finds it already closed.
                using (SqlDataReader dataReader = sqlCommand.ExecuteReader(CommandBehavior.SingleRow | CommandBehavior.CloseConnection))
                {
                    if (dataReader.Read())
                    {
                        commend = ClubCommendDataProvider.PopulateClubApplicationCommend(dataReader);
                    }
                    dataReader.Close();
                }

                sqlConnection.Close();

                return commend;
			}
        }

        /// <summary>
        /// Builds two statements as text, one that selects CommendIDs and one that counts them, and
        /// hands both to the paging procedure together with the page index and size. Each returned
        /// row is mapped by PopulateClubApplicationCommend.
        /// </summary>
        public override PagingDataSet<DalroNia.Club.ClubApplicationCommend> GetApplicationCommends(DalroNia.Club.ClubApplicationCommendQuery query)
        {
            using (SqlConnection sqlConnection = GetSqlConnection())
            {
                SqlCommand sqlCommand = new SqlCommand(this.databaseOwner + ".pribenix_ClubCommendEvents_Get", sqlConnection);

                sqlCommand.CommandType = CommandType.StoredProcedure;
                bool returnRecordCount = true;
                // Both statements begin by setting READ UNCOMMITTED, so rows and counts can
                // include changes from transactions that are not yet committed.
                StringBuilder sbCount = new StringBuilder("SET Transaction Isolation Level Read UNCOMMITTED select ");
                StringBuilder sbPopulate = new StringBuilder("SET Transaction Isolation Level Read UNCOMMITTED select ");

                // With paging, TOP covers every row up to the end of the requested page; PageSize
                // 20 and PageIndex 3 give TOP 60. A MaxRecords above 0 replaces that limit.
                // Without paging, only the first PageSize rows are taken.
                if (query.EnablePaging)
                {
                    if (query.MaxRecords > 0)
                    {
                        sbPopulate.AppendFormat(" Top {0} ", query.MaxRecords); ;
                    }
                    else
                    {
                        sbPopulate.AppendFormat(" Top {0} ", (query.PageSize * query.PageIndex));
                    }
                }
                else
                {
                    sbPopulate.AppendFormat(" Top {0} ", query.PageSize);
                    returnRecordCount = false;//不检查返回记录条数
                }

                sbCount.Append(" COUNT (T.CommendID) ");
                sbPopulate.Append(" T.CommendID ");

                StringBuilder sbSearcher = new StringBuilder();

                sbSearcher.AppendFormat(
                    " from {0}.pribenix_ClubCommendedEvents T ",
                    databaseOwner
                    );

                // The always-true 1 = 1 lets every filter below begin with AND, whichever of them
                // are added.
                StringBuilder sbWhere = new StringBuilder(" WHERE 1 = 1 ");
                
                StringBuilder sbOrderBy = new StringBuilder(" ORDER BY ");
                //查询
                if (query.ClubID > 0)
                {
                    sbWhere.AppendFormat(
                        " and T.ClubID = {0} ",
                        query.ClubID
                        );
                }
                // A null IsEssential leaves the flag unfiltered; true and false become the
                // literals 1 and 0.
                if (query.IsEssential != null)
                {
                    if (query.IsEssential.Value)
                    {
                        sbWhere.AppendFormat(
                            " AND T.IsEssential =1 "

                        );
                    }
                    else
                    {
                        sbWhere.AppendFormat(
                            " AND T.IsEssential =0 "

                        );
                    }
                }
                             
                // Unlike the other filters, this one is added every time, so every query matches
                // exactly one SpecialOrder value.
                sbWhere.AppendFormat(
                            " AND T.SpecialOrder = {0}",
                            query.SpecialOrder
                            );
                
                if (query.AuditingStatus != null)
                {
                    sbWhere.AppendFormat(
                            " AND T.AuditingStatus = {0}",
                            (int)query.AuditingStatus.Value
                            );
                }

                if (query.AuthorUserID > 0)
                {
                    sbWhere.AppendFormat(
                            " AND T.AuthorUserID= {0} ",
                            query.AuthorUserID
                        );
                }

                if (query.ClubApplicationCommendStatus != null)
                {
                    sbWhere.AppendFormat(
                            " AND T.ClubApplicationCommendStatus= {0} ",
                            (int)query.ClubApplicationCommendStatus.Value
                        );
                }

                if (query.CommendID > 0)
                {
                    sbWhere.AppendFormat(
                            " AND T.CommendID= {0} ",
                            query.CommendID
                        );
                }

                if (query.CommenderUserID > 0)
                {
                    sbWhere.AppendFormat(
                            " AND T.CommenderUserID= {0} ",
                            query.CommenderUserID
                        );
                }

                // Single quotes are doubled so the subject stays inside the quoted SQL literal. No
                // wildcards are added, so LIKE matches part of a subject only if the caller's text
                // holds them.
                if (!string.IsNullOrEmpty(query.Subject))
                {
                    sbWhere.AppendFormat(
                            " AND T.Subject like '{0}' ",
                            query.Subject.Replace("'", "''")
                        );
                }

                //排序
                switch (query.SortBy)
                {
					// Every SortBy value, including ones not listed, orders by CommendedDate.
					default:
					case ClubApplicationCommendSortBy.CommendedDate:
						sbOrderBy.Append(" T.CommendedDate ");
                        break;
                }

                // SQL sorts ascending by default, so only Descending needs a keyword.
                if (query.SortOrder == Common.SortOrder.Descending)
				{
					sbOrderBy.Append(" desc ");
				}

                // The count statement gets the same FROM and WHERE parts but no ORDER BY; only the
                // row statement is sorted.
                sbCount.Append(sbSearcher.ToString());
                sbCount.Append(sbWhere.ToString());

                sbPopulate.Append(sbSearcher.ToString());
                sbPopulate.Append(sbWhere.ToString());
                sbPopulate.Append(sbOrderBy.ToString());

                sqlCommand.Parameters.Add("@SqlPopulate", SqlDbType.NText).Value = sbPopulate.ToString();
                sqlCommand.Parameters.Add("@sqlCount", SqlDbType.NText).Value = sbCount.ToString();
                sqlCommand.Parameters.Add("@returnRecordCount", SqlDbType.Bit).Value = returnRecordCount;
                // The procedure receives the index one lower than the query's; PageIndex 1 is sent
                // as 0.
                sqlCommand.Parameters.Add("@PageIndex", SqlDbType.Int).Value = query.PageIndex - 1;
                sqlCommand.Parameters.Add("@PageSize", SqlDbType.Int).Value = query.PageSize;

                PagingDataSet<ClubApplicationCommend> pagedDataSource = new PagingDataSet<ClubApplicationCommend>();
                sqlConnection.Open();

				using (SqlDataReader dataReader = sqlCommand.ExecuteReader(CommandBehavior.CloseConnection))
				{
					while (dataReader.Read())
					{
                        pagedDataSource.Records.Add(
                            ClubCommendDataProvider.PopulateClubApplicationCommend(dataReader)
						);
					}
					// The count is read only when it was requested. The procedure's second result
					// set holds it in its first column.
					if (returnRecordCount)
					{
						//移至下一个结果集
						if (dataReader.NextResult() && dataReader.Read())
						{
							pagedDataSource.TotalRecords = Convert.ToInt32(dataReader[0]);
						}

                        // Caps the reported total at MaxRecords; 500 matching rows with MaxRecords
                        // 100 report 100.
                        if (query.MaxRecords > 0 && pagedDataSource.TotalRecords > query.MaxRecords)
						{
							pagedDataSource.TotalRecords = query.MaxRecords;
						}
					}
					else
					{
						// Without paging, the total is just the number of rows read, which is at
						// most PageSize.
						pagedDataSource.TotalRecords = pagedDataSource.Records.Count;
					}

					dataReader.Close();
				}
				sqlConnection.Close();
                return pagedDataSource;
			}
        }
    }
}

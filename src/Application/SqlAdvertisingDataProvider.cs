/*
 * Stores and reads advertising positions, advertisements and the links between them in SQL Server.
 * Each data method opens its own connection from GetSqlConnection and calls a stored procedure
 * whose name carries the databaseOwner prefix; only UpdatePositionsOfAdvertising chains two
 * procedures. Writes bind the entity's fields as typed parameters, plus an @Action code that tells
 * one shared create/update/delete procedure which branch to run. Reads turn each row into an
 * object through PopulateAdvertisingPositionFromIReader or PopulateAdvertisingFromIReader. The
 * paged advertisement query builds a count text and an ID-select text in code, hands both to a
 * procedure, then reads rows and a total from up to two result sets.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Text;
using DalroNia.Common;
using DalroNia.Utils;

namespace DalroNia.Application
{
    /// <summary>
    /// 广告系统数据提供者
    /// </summary>
    public class SqlAdvertisingDataProvider : AdvertisingDataProvider
    {
        /// <summary>
        /// Schema prefix joined to every procedure name, so "dbo" gives
        /// "dbo.pribenix_Advertising_Get"; the constructor replaces this default with its argument.
        /// </summary>
        private string databaseOwner = "dbo";
        /// <summary>
        /// GetSqlConnection reads this on each call, so a change made through ConnectionString
        /// affects only connections created afterwards.
        /// </summary>
        private string connectionString = null;

        public SqlAdvertisingDataProvider(string databaseOwner, string connectionString)
        {
            this.connectionString = connectionString;
            this.databaseOwner = databaseOwner;
        }

        /// <summary>
        /// Only the SqlConnection constructor runs inside the try. A malformed connection string
        /// therefore surfaces as a PRIBENIXException of type CommonError, while failures to reach
        /// the server show up later at Open, unwrapped. Each caller disposes the returned
        /// connection through its using block.
        /// </summary>
        private SqlConnection GetSqlConnection()
        {
            try
            {
                return new SqlConnection(ConnectionString);
            }
            catch
            {
                throw new PRIBENIXException(
                            ExceptionType.CommonError,
                            "SQL Connection String is invalid."
                        );
            }
        }

        /// <summary>
        /// 当前应用程序域数据库连接字符串
        /// </summary>
        public string ConnectionString
        {
            get { return connectionString; }
            set { connectionString = value; }
        }

        #region 广告位
        /// <summary>
        /// 添加或更新广告位
        /// </summary>
        public override void CreateUpdateAdvertisingPosition(AdvertisingPosition advertisingposition, DataProviderAction action)
        {
            // Create and update share one procedure with delete, and the @Action value picks the
            // branch. Positions are keyed by PositionCode rather than a generated ID, so nothing
            // is read back after the call.
            using (SqlConnection myConnection = GetSqlConnection())
            {
                SqlCommand myCommand = new SqlCommand(databaseOwner + ".pribenix_AdvertisingPosition_CreateUpdateDelete", myConnection);
                myCommand.CommandType = CommandType.StoredProcedure;
                myCommand.Parameters.Add("@Action", SqlDbType.Int).Value = (int)action;

                myCommand.Parameters.Add("@PositionCode", SqlDbType.NVarChar, 16).Value = advertisingposition.PositionCode;
                myCommand.Parameters.Add("@OwnerType", SqlDbType.Int).Value = advertisingposition.OwnerType;
                myCommand.Parameters.Add("@Width", SqlDbType.Int).Value = advertisingposition.Width;
                myCommand.Parameters.Add("@Height", SqlDbType.Int).Value = advertisingposition.Height;
                myCommand.Parameters.Add("@Description", SqlDbType.NVarChar, 512).Value = advertisingposition.Description;
                myCommand.Parameters.Add("@Maximum", SqlDbType.Int).Value = advertisingposition.Maximum;
                myCommand.Parameters.Add("@UseredAdvertisings", SqlDbType.Int).Value = advertisingposition.UseredAdvertisings;
                myCommand.Parameters.Add("@AllowSystem", SqlDbType.Bit).Value = advertisingposition.AllowSystem;
                myCommand.Parameters.Add("@ImageUrl", SqlDbType.NVarChar, 256).Value = advertisingposition.ImageUrl;

                // Open waits until every parameter is bound, so the connection is held only for
                // the single ExecuteNonQuery; the using block still disposes it if execution
                // throws.
                myConnection.Open();
                myCommand.ExecuteNonQuery();
                myConnection.Close();
            }
        }

        /// <summary>
        /// 删除广告位
        /// </summary>
        public override void DeleteAdvertisingPosition(string positionCode)
        {
            using (SqlConnection myConnection = GetSqlConnection())
            {
                // Reuses the create/update procedure with the Delete action and only the key; the
                // other position fields are not sent.
                SqlCommand myCommand = new SqlCommand(databaseOwner + ".pribenix_AdvertisingPosition_CreateUpdateDelete", myConnection);
                myCommand.CommandType = CommandType.StoredProcedure;
                myCommand.Parameters.Add("@Action", SqlDbType.Int).Value = (int)DataProviderAction.Delete;
                myCommand.Parameters.Add("@PositionCode", SqlDbType.NVarChar, 16).Value = positionCode;

                myConnection.Open();
                myCommand.ExecuteNonQuery();
                myConnection.Close();
            }
        }

        /// <summary>
        /// 获取广告位
        /// </summary>
        public override AdvertisingPosition GetAdvertisingPosition(string positionCode)
        {
            // Stays null when the procedure returns no row, which is how callers see an unknown
            // code.
            AdvertisingPosition advertisingPosition = null;

            using (SqlConnection myConnection = GetSqlConnection())
            {
                SqlCommand myCommand = new SqlCommand(databaseOwner + ".pribenix_AdvertisingPosition_Get", myConnection);
                myCommand.CommandType = CommandType.StoredProcedure;
                myCommand.Parameters.Add("@PositionCode", SqlDbType.NVarChar, 16).Value = positionCode;

                myConnection.Open();
                // CloseConnection makes closing the reader close the connection too, so the later
                // myConnection.Close acts on an already closed connection and does nothing.
                using (SqlDataReader sqlDataReader = myCommand.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    // Only the first row is read; any further rows for the same code are ignored.
                    if (sqlDataReader.Read())
                    {
                        advertisingPosition = PopulateAdvertisingPositionFromIReader(sqlDataReader);
                    }
                    sqlDataReader.Close();
                }
                myConnection.Close();
            }

            return advertisingPosition;
        }


        /// <summary>
        /// 获取广告位
        /// </summary>
        public override List<AdvertisingPosition> GetAdvertisingPositions(bool? allowSystem)
        {
            using (SqlConnection myConnection = GetSqlConnection())
            {
                SqlCommand myCommand = new SqlCommand(databaseOwner + ".pribenix_AdvertisingPositions_GetByAllowSystem", myConnection);
                myCommand.CommandType = CommandType.StoredProcedure;
                // With no value, the @AllowSystem parameter is left off entirely rather than sent
                // as NULL, so the procedure receives no argument for it.
                if (allowSystem.HasValue)
                {
                    myCommand.Parameters.Add("@AllowSystem", SqlDbType.Bit).Value = allowSystem.Value; ;
                }

                // Returned empty, never null, when no rows match.
                List<AdvertisingPosition> items = new List<AdvertisingPosition>();
                myConnection.Open();
                using (SqlDataReader reader = myCommand.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    while (reader.Read())
                    {
                        items.Add(PopulateAdvertisingPositionFromIReader(reader));
                    }
                    reader.Close();
                }
                myCommand.Dispose();
                myConnection.Close();
                return items;
            }
        }

        /// <summary>
        /// 获取广告位列表
        /// </summary>
        public override List<AdvertisingPosition> GetAdvertisingPositions(AdvertisingOwnerTypes ownerType)
        {
            using (SqlConnection myConnection = GetSqlConnection())
            {
                SqlCommand myCommand = new SqlCommand(databaseOwner + ".pribenix_AdvertisingPositions_GetByOwnerType", myConnection);
                myCommand.CommandType = CommandType.StoredProcedure;
                // The enum travels as its underlying integer.
                myCommand.Parameters.Add("@OwnerType", SqlDbType.Int).Value = (int)ownerType;

                List<AdvertisingPosition> items = new List<AdvertisingPosition>();
                myConnection.Open();
                // As in the other readers, CloseConnection ties the connection's lifetime to the
                // reader.
                using (SqlDataReader reader = myCommand.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    while (reader.Read())
                    {
                        items.Add(PopulateAdvertisingPositionFromIReader(reader));
                    }
                    reader.Close();
                }
                myCommand.Dispose();
                myConnection.Close();
                return items;
            }
        }

        #endregion

        #region 广告

        /// <summary>
        /// 创建或更新广告
        /// </summary>
        public override void CreateUpdateAdvertising(Advertising advertising, DataProviderAction action)
        {
            using (SqlConnection myConnection = GetSqlConnection())
            {
                SqlCommand myCommand = new SqlCommand(databaseOwner + ".pribenix_Advertising_CreateUpdateDelete", myConnection);
                myCommand.CommandType = CommandType.StoredProcedure;
                myCommand.Parameters.Add("@Action", SqlDbType.Int).Value = (int)action;

                // On Create the ID is an output-only parameter that the procedure fills in. On
                // Update and Delete the existing AdvertisingID is sent as input.
                if (action == DataProviderAction.Create)
                {
                    myCommand.Parameters.Add("@AdvertisingID", SqlDbType.Int).Direction = ParameterDirection.Output;
                }
                else
                {
                    myCommand.Parameters.Add("@AdvertisingID", SqlDbType.Int).Value = advertising.AdvertisingID;
                }

                myCommand.Parameters.Add("@OwnerID", SqlDbType.Int).Value = advertising.OwnerID;
                myCommand.Parameters.Add("@AdvertisingName", SqlDbType.NVarChar, 256).Value = advertising.AdvertisingName;
                myCommand.Parameters.Add("@Script", SqlDbType.NVarChar, 2048).Value = advertising.Script;

                // Convert.ToInt32 turns the two enum values into their underlying integers for the
                // Int parameters.
                myCommand.Parameters.Add("@OwnerType", SqlDbType.Int).Value = Convert.ToInt32(advertising.OwnerType);
                myCommand.Parameters.Add("@AdvertisingType", SqlDbType.Int).Value = Convert.ToInt32(advertising.AdvertisingType);
                myCommand.Parameters.Add("@DisplayTimes", SqlDbType.Int).Value = advertising.DisplayTimes;
                myCommand.Parameters.Add("@HitTimes", SqlDbType.Int).Value = advertising.HitTimes;
                myCommand.Parameters.Add("@EffectiveDateFrom", SqlDbType.DateTime).Value = ValueHelper.GetSafeSqlDateTime(advertising.EffectiveDateFrom);
                myCommand.Parameters.Add("@EffectiveDateTo", SqlDbType.DateTime).Value = ValueHelper.GetSafeSqlDateTime(advertising.EffectiveDateTo);
                myCommand.Parameters.Add("@IsEnabled", SqlDbType.Bit).Value = advertising.IsEnabled;
                myCommand.Parameters.Add("@UseredPositions", SqlDbType.Int).Value = advertising.UseredPositions;
                // The advertisement's extra properties leave as two NText strings from one
                // GetSerializerData call, names in one and values in the other, so both come from
                // the same data object and stay aligned.
                SerializerData data = advertising.GetSerializerData();
                myCommand.Parameters.Add("@PropertyNames", SqlDbType.NText).Value = data.Keys;
                myCommand.Parameters.Add("@PropertyValues", SqlDbType.NText).Value = data.Values;

                myConnection.Open();
                myCommand.ExecuteNonQuery();
                myConnection.Close();

                // Output parameters keep their values after the connection closes, so the
                // generated ID is copied here onto the caller's object. The method returns
                // nothing, so that object is the only place the new ID appears.
                if (action == DataProviderAction.Create)
                {
                    advertising.AdvertisingID = (int)myCommand.Parameters["@AdvertisingID"].Value;
                }
            }

        }

        /// <summary>
        /// 删除广告
        /// </summary>
        public override void DeleteAdvertising(int advertisingID)
        {
            using (SqlConnection myConnection = GetSqlConnection())
            {
                // Only @Action and @AdvertisingID are sent to the shared procedure.
                SqlCommand myCommand = new SqlCommand(databaseOwner + ".pribenix_Advertising_CreateUpdateDelete", myConnection);
                myCommand.CommandType = CommandType.StoredProcedure;
                myCommand.Parameters.Add("@Action", SqlDbType.Int).Value = (int)DataProviderAction.Delete;
                myCommand.Parameters.Add("@AdvertisingID", SqlDbType.Int).Value = advertisingID;

                myConnection.Open();
                myCommand.ExecuteNonQuery();
                myConnection.Close();
            }
        }

        /// <summary>
        /// 获取广告
        /// </summary>
        public override Advertising GetAdvertising(int advertisingID)
        {
            // Null when no advertisement has this ID.
            Advertising advertising = null;

            using (SqlConnection myConnection = GetSqlConnection())
            {
                SqlCommand myCommand = new SqlCommand(databaseOwner + ".pribenix_Advertising_Get", myConnection);
                myCommand.CommandType = CommandType.StoredProcedure;
                myCommand.Parameters.Add("@AdvertisingID", SqlDbType.Int).Value = advertisingID;

                myConnection.Open();
                using (SqlDataReader sqlDataReader = myCommand.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    if (sqlDataReader.Read())
                    {
                        advertising = PopulateAdvertisingFromIReader(sqlDataReader);
                    }
                    sqlDataReader.Close();
                }
                myConnection.Close();
            }
            return advertising;
        }

        /// <summary>
        /// 获取广告分页列表
        /// </summary>
        public override PagingDataSet<Advertising> GetAdvertisings(AdvertisingQuery query)
        {
            using (SqlConnection myConnection = GetSqlConnection())
            {
                SqlCommand myCommand = new SqlCommand(databaseOwner + ".pribenix_Advertisings_Get", myConnection);
                myCommand.CommandType = CommandType.StoredProcedure;

                // Sent to the procedure as @returnRecordCount. It also tells the reading code
                // below whether a second result set carrying the total will follow.
                bool returnRecordCount = true;

                // Both query texts switch to READ UNCOMMITTED before the select, so the count and
                // the ID list are read without waiting on locks held by other transactions and may
                // include rows not yet committed.
                StringBuilder sb = new StringBuilder("SET Transaction Isolation Level Read UNCOMMITTED select "); //for count
                StringBuilder populateSB = new StringBuilder("SET Transaction Isolation Level Read UNCOMMITTED select ");
                // The TOP size depends on the mode. Without paging it is PageSize and no count is
                // wanted. With a positive MaxRecords it is that cap. Otherwise it is every row up
                // to the end of the requested page; for example, PageSize 20 and PageIndex 3 give
                // TOP 60.
                if (!query.EnablePaging)
                {
                    populateSB.AppendFormat(" Top {0} ", query.PageSize);
                    returnRecordCount = false;
                }
                else if (query.MaxRecords > 0)
                {
                    // With MaxRecords set, TOP takes the cap directly, so the ID list holds at
                    // most that many IDs whatever page is asked for.
                    populateSB.AppendFormat(" Top {0} ", query.MaxRecords);
                }
                else
                {
                    populateSB.AppendFormat(" Top {0} ", query.PageSize * query.PageIndex);
                }

                // The count text selects only a count and the populate text only IDs. Both then
                // get the same FROM and WHERE, so they cover the same rows.
                sb.Append(" count(A.AdvertisingID) ");
                populateSB.Append(" A.AdvertisingID ");
                // WHERE 1=1 lets every optional filter below be appended the same way with a
                // leading AND, and leaves the query unfiltered when no filter applies.
                StringBuilder fromSql = new StringBuilder(" WHERE 1=1 ");
                if (query.OwnerType.HasValue)
                {
                    fromSql.AppendFormat(" AND A.OwnerType={0} ", Convert.ToInt32(query.OwnerType.Value));

                    // The owner ID narrows the result only for non-System owner types and only
                    // when it is positive. For System owners, or an ID of 0 or less, every owner
                    // of that type matches.
                    if (query.OwnerType.Value != AdvertisingOwnerTypes.System && query.OwnerID > 0)
                    {
                        fromSql.AppendFormat(" AND A.OwnerID={0} ", query.OwnerID);
                    }
                }

                if (query.AdvertisingType.HasValue)
                {
                    fromSql.AppendFormat(" AND  A.AdvertisingType={0} ", Convert.ToInt32(query.AdvertisingType.Value));
                }


                sb.Append(" FROM pribenix_Advertisings A");
                sb.Append(fromSql.ToString());

                populateSB.Append(" FROM pribenix_Advertisings A");
                populateSB.Append(fromSql.ToString());
                // Only the populate text is ordered, by ascending ID, so TOP picks rows in a fixed
                // order; the count needs no ordering.
                populateSB.Append(" ORDER BY AdvertisingID ASC");

                myCommand.Parameters.Add("@SqlPopulate", SqlDbType.NText).Value = populateSB.ToString();
                // PageIndex is one-based in the query object and sent zero-based, so page 3 goes
                // as 2. The TOP above still used the one-based value.
                myCommand.Parameters.Add("@PageIndex", SqlDbType.Int).Value = query.PageIndex - 1;
                myCommand.Parameters.Add("@PageSize", SqlDbType.Int).Value = query.PageSize;
                // The count text is sent in every mode, with @returnRecordCount bound alongside
                // it.
                myCommand.Parameters.Add("@sqlCount", SqlDbType.NText).Value = sb.ToString();
                myCommand.Parameters.Add("@returnRecordCount", SqlDbType.Bit).Value = returnRecordCount;

                PagingDataSet<Advertising> items = new PagingDataSet<Advertising>();
                myConnection.Open();
                // The first result set holds the advertisement rows. When a count was requested,
                // the first column of the next result set holds the total.
                using (SqlDataReader reader = myCommand.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    while (reader.Read())
                    {
                        items.Records.Add(PopulateAdvertisingFromIReader(reader));
                    }
                    // Without paging no count runs, so the total becomes the number of rows
                    // returned, which is at most PageSize.
                    if (returnRecordCount)
                    {
                        // If the second result set is missing or empty, TotalRecords is left
                        // unchanged.
                        if (reader.NextResult() && reader.Read())
                            items.TotalRecords = Convert.ToInt32(reader[0]);
                        // The total is capped at MaxRecords when one is set. For example, a count
                        // of 250 with MaxRecords 100 reports 100, matching the TOP used for the
                        // list.
                        if (query.MaxRecords > 0 && items.TotalRecords > query.MaxRecords)
                            items.TotalRecords = query.MaxRecords;
                    }
                    else
                        items.TotalRecords = items.Records.Count;
                    reader.Close();
                }
                myCommand.Dispose();
                myConnection.Close();

                // Page index and size echo the query's one-based values, not the zero-based index
                // sent to the procedure.
                items.PageIndex = query.PageIndex;
                items.PageSize = query.PageSize;
                return items;
            }
        }

        /// <summary>
        /// 获取广告列表
        /// </summary>
        public override List<Advertising> GetAdvertisings(string positionCode, int ownerID, bool includeSystem)
        {
            using (SqlConnection myConnection = GetSqlConnection())
            {
                SqlCommand myCommand = new SqlCommand(databaseOwner + ".pribenix_Advertisings_GetByPositionCodeOwnerIDOwnerType", myConnection);
                myCommand.CommandType = CommandType.StoredProcedure;
                myCommand.Parameters.Add("@PositionCode", SqlDbType.NVarChar, 16).Value = positionCode;
                myCommand.Parameters.Add("@OwnerID", SqlDbType.Int).Value = ownerID;
                // includeSystem travels as a bit alongside the position code and owner ID in the
                // same single call.
                myCommand.Parameters.Add("@includeSystem", SqlDbType.Bit).Value = includeSystem;

                List<Advertising> items = new List<Advertising>();
                myConnection.Open();
                using (SqlDataReader reader = myCommand.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    while (reader.Read())
                    {
                        items.Add(PopulateAdvertisingFromIReader(reader));
                    }
                    reader.Close();
                }
                myConnection.Close();
                return items;
            }
        }

        /// <summary>
        /// 获取广告所在的广告位列表
        /// </summary>
        public override List<AdvertisingPosition> GetPositionsOfAdvertising(int advertisingID)
        {
            using (SqlConnection myConnection = GetSqlConnection())
            {
                SqlCommand myCommand = new SqlCommand(databaseOwner + ".pribenix_AdvertisingPositions_GetByAdvertisingID", myConnection);
                myCommand.CommandType = CommandType.StoredProcedure;
                myCommand.Parameters.Add("@AdvertisingID", SqlDbType.Int).Value = advertisingID;

                List<AdvertisingPosition> items = new List<AdvertisingPosition>();
                myConnection.Open();
                using (SqlDataReader reader = myCommand.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    while (reader.Read())
                    {
                        items.Add(PopulateAdvertisingPositionFromIReader(reader));
                    }
                    reader.Close();
                }
                myCommand.Dispose();
                myConnection.Close();
                return items;
            }
        }

        /// <summary>
        /// 更新广告所在的广告位
        /// </summary>
        public override void UpdatePositionsOfAdvertising(int advertisingID, List<string> positionCodes)
        {
            // Replaces an advertisement's position links in two steps on one open connection:
            // first every existing link is deleted, then one insert call runs per code.
            using (SqlConnection myConnection = GetSqlConnection())
            {
                SqlCommand myCommand = new SqlCommand(databaseOwner + ".pribenix_AdvertisingsInPositions_Delete", myConnection);
                myCommand.CommandType = CommandType.StoredProcedure;
                myCommand.Parameters.Add("@AdvertisingID", SqlDbType.Int).Value = advertisingID;

                myConnection.Open();
                myCommand.ExecuteNonQuery();

                // The same command is reused, so @AdvertisingID stays bound and only the procedure
                // name and the newly added @PositionCode change between calls.
                myCommand.CommandText = databaseOwner + ".pribenix_AdvertisingsInPositions_Update";
                myCommand.Parameters.Add("@PositionCode", SqlDbType.NVarChar, 16);
                // An empty list leaves the advertisement with no links, and a duplicate code calls
                // the procedure twice. No transaction wraps these calls, so an exception partway
                // keeps the deletion and any links already written.
                foreach (string positionCode in positionCodes)
                {
                    myCommand.Parameters["@PositionCode"].Value = positionCode;
                    myCommand.ExecuteNonQuery();
                }
                myConnection.Close();
            }
        }

        /// <summary>
        /// 删除广告所在的广告位
        /// </summary>
        public override void DeletePositionsOfAdvertising(int advertisingID)
        {
            using (SqlConnection myConnection = GetSqlConnection())
            {
                // Same delete procedure as the first step of UpdatePositionsOfAdvertising, run on
                // its own.
                SqlCommand myCommand = new SqlCommand(databaseOwner + ".pribenix_AdvertisingsInPositions_Delete", myConnection);
                myCommand.CommandType = CommandType.StoredProcedure;
                myCommand.Parameters.Add("@AdvertisingID", SqlDbType.Int).Value = advertisingID;

                myConnection.Open();
                myCommand.ExecuteNonQuery();
                myConnection.Close();
            }
        }
        #endregion

    }

}

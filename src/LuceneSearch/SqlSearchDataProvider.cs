/*
 * Implements the index queue on SQL Server through two stored procedures prefixed by the
 * configured database owner: one reads a batch of waiting items, the other creates, updates or
 * deletes a single queue row according to the DataProviderAction passed in. Single-item calls open
 * their own connection, while the batch methods open one connection and run the per-item procedure
 * for each element in turn.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using DalroNia.Common;

namespace DalroNia.LuceneSearch
{
    /// <summary>
    /// 索引队列的数据提供者（SQL Server）
    /// </summary>
    public class SqlSearchDataProvider : SearchDataProvider
    {
        private string databaseOwner = "dbo";
        private string connectionString = null;

        /// <summary>
        /// Both values come from the provider configuration; the owner replaces the "dbo" default
        /// and is joined to each procedure name, e.g. owner dbo gives
        /// dbo.pribenix_ItemsForIndex_Get.
        /// </summary>
        public SqlSearchDataProvider(string databaseOwner, string connectionString)
        {
            this.databaseOwner = databaseOwner;
            this.connectionString = connectionString;
        }

        public override void CreateUpdateDeleteItemForIndex(ItemForIndex item, DataProviderAction action)
        {
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                connection.Open();
                ExecuteItem(connection, item, action);
            }
        }

        public override IList<ItemForIndex> GetItemsForIndex(FullTextSearchTypes searchType, int count)
        {
            List<ItemForIndex> items = new List<ItemForIndex>();
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                SqlCommand command = new SqlCommand(databaseOwner + ".pribenix_ItemsForIndex_Get", connection);
                command.CommandType = CommandType.StoredProcedure;
                // The search type is sent as its enum number written as text, so enum value 3 is
                // passed as the string "3".
                command.Parameters.Add("@SearchTypeCode", SqlDbType.NVarChar, 32).Value = ((int)searchType).ToString();
                command.Parameters.Add("@Count", SqlDbType.Int).Value = count;

                connection.Open();
                // CloseConnection closes the connection when the reader is disposed; the direct
                // casts require ItemID and DataAction to be int and SearchTypeCode a non-null
                // string, or they throw.
                using (SqlDataReader dr = command.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    while (dr.Read())
                    {
                        ItemForIndex item = new ItemForIndex();
                        item.ItemID = (int)dr["ItemID"];
                        item.SearchTypeCode = (string)dr["SearchTypeCode"];
                        item.DataAction = (ObjectState)(int)dr["DataAction"];
                        items.Add(item);
                    }
                }
            }
            return items;
        }

        public override void DeleteItemsForIndex(IList<ItemForIndex> items)
        {
            ExecuteItems(items, DataProviderAction.Delete);
        }

        public override void UpdateItemsForIndex(IList<ItemForIndex> items)
        {
            ExecuteItems(items, DataProviderAction.Update);
        }

        private void ExecuteItems(IList<ItemForIndex> items, DataProviderAction action)
        {
            // Null or empty lists return before any connection is opened. Items are sent one by
            // one without a transaction, so a failure on one item stops the loop and leaves
            // earlier items already changed.
            if (items == null || items.Count == 0)
                return;

            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                connection.Open();
                foreach (ItemForIndex item in items)
                    ExecuteItem(connection, item, action);
            }
        }

        private void ExecuteItem(SqlConnection connection, ItemForIndex item, DataProviderAction action)
        {
            SqlCommand command = new SqlCommand(databaseOwner + ".pribenix_ItemForIndex_CreateUpdateDelete", connection);
            command.CommandType = CommandType.StoredProcedure;
            command.Parameters.Add("@Action", SqlDbType.Int).Value = (int)action;
            command.Parameters.Add("@ItemID", SqlDbType.Int).Value = item.ItemID;
            // A null SearchTypeCode is sent as an empty string; @Action selects create, update or
            // delete, while @DataAction carries the item's own queued operation.
            command.Parameters.Add("@SearchTypeCode", SqlDbType.NVarChar, 32).Value = item.SearchTypeCode ?? string.Empty;
            command.Parameters.Add("@DataAction", SqlDbType.Int).Value = (int)item.DataAction;
            command.ExecuteNonQuery();
        }
    }
}

using System;
using System.Data;
using System.Data.SqlClient;
using DalroNia.Configuration;

namespace DalroNia.Common
{
    /// <summary>
    /// 站点推荐的内容
    /// </summary>
    public static class RecommendedItems
    {
        /// <summary>
        /// 按条件获取推荐内容（按推荐时间倒序）
        /// </summary>
        public static PagingDataSet<RecommendedItem> GetRecommendedItems(RecommendedItemQuery query)
        {
            PagingDataSet<RecommendedItem> items = new PagingDataSet<RecommendedItem>();
            using (SqlConnection connection = new SqlConnection(PRIBENIXConfig.Instance().GetConnectionString("writableConnection")))
            {
                SqlCommand command = new SqlCommand("dbo.pribenix_RecommendedItems_Get", connection);
                command.CommandType = CommandType.StoredProcedure;
                command.Parameters.Add("@ApplicationID", SqlDbType.Int).Value = query.ApplicationID;
                command.Parameters.Add("@CommendTypeID", SqlDbType.Int).Value = query.CommendTypeID;
                command.Parameters.Add("@PageIndex", SqlDbType.Int).Value = query.EnablePaging ? Math.Max(query.PageIndex, 1) - 1 : 0;
                command.Parameters.Add("@PageSize", SqlDbType.Int).Value = query.PageSize;

                connection.Open();
                using (SqlDataReader reader = command.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    while (reader.Read())
                    {
                        RecommendedItem item = new RecommendedItem();
                        item.RecommendedItemID = Convert.ToInt32(reader["RecommendedItemID"]);
                        item.ApplicationID = Convert.ToInt32(reader["ApplicationID"]);
                        item.CommendTypeID = Convert.ToInt32(reader["CommendTypeID"]);
                        item.ItemID = Convert.ToInt32(reader["ItemID"]);
                        item.ItemName = Convert.ToString(reader["ItemName"]);
                        item.AuthorUserID = Convert.ToInt32(reader["AuthorUserID"]);
                        item.DateCreated = Convert.ToDateTime(reader["DateCreated"]);
                        items.Records.Add(item);
                    }
                    if (reader.NextResult() && reader.Read())
                        items.TotalRecords = Convert.ToInt32(reader[0]);
                }
            }
            if (!query.EnablePaging)
                items.TotalRecords = items.Records.Count;
            items.PageIndex = query.PageIndex;
            items.PageSize = query.PageSize;
            return items;
        }
    }
}

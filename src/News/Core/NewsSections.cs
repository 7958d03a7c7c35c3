/*
 * Reads section hierarchies from SQL Server. GetAllChilds calls a stored procedure on the
 * read-only connection and wraps the SectionID of each returned row in a NewsSection, so only that
 * property is filled.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using DalroNia.Configuration;

namespace DalroNia.News
{
    /// <summary>
    /// 新闻栏目
    /// </summary>
    public static class NewsSections
    {
        /// <summary>
        /// 获取栏目的全部后代栏目
        /// </summary>
        public static List<NewsSection> GetAllChilds(int sectionID)
        {
            List<NewsSection> childs = new List<NewsSection>();
            // Opens a fresh connection on each call; the outer using closes it even if
            // ExecuteReader throws.
            using (SqlConnection connection = new SqlConnection(PRIBENIXConfig.Instance().GetConnectionString("readOnlyConnection")))
            {
                SqlCommand command = new SqlCommand("dbo.pribenix_NewsSections_GetAllChilds", connection);
                command.CommandType = CommandType.StoredProcedure;
                command.Parameters.Add("@SectionID", SqlDbType.Int).Value = sectionID;
                connection.Open();
                // CloseConnection closes the connection as soon as the reader is disposed. Rows
                // keep the order the procedure returns, and an empty result gives an empty list,
                // never null.
                using (SqlDataReader dr = command.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    while (dr.Read())
                        childs.Add(new NewsSection { SectionID = Convert.ToInt32(dr["SectionID"]) });
                }
            }
            return childs;
        }
    }
}

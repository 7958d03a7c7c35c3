/*
 * Serves present areas from a static dictionary that Load fills from the database using the
 * read-only connection string. GetPresentArea loads on first use and whenever isCacheable is
 * false. Each load replaces the shared dictionary for later callers.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

using DalroNia.Configuration;

namespace DalroNia.Common
{
    /// <summary>
    /// 呈现区域（表 pribenix_PresentAreas）
    /// </summary>
    public static class PresentAreas
    {
        private static Dictionary<int, PresentArea> presentAreas = null;

        /// <summary>
        /// 获取呈现区域，不存在时返回null
        /// </summary>
        /// <param name="isCacheable">是否使用缓存</param>
        public static PresentArea GetPresentArea(int presentAreaID, bool isCacheable)
        {
            // Reading the field once into a local means the lookup below uses one complete
            // dictionary, even if another call replaces the field in the meantime.
            Dictionary<int, PresentArea> areas = presentAreas;
            if (areas == null || !isCacheable)
            {
                areas = Load();
                presentAreas = areas;
            }
            PresentArea presentArea;
            // An unknown ID gives null.
            return areas.TryGetValue(presentAreaID, out presentArea) ? presentArea : null;
        }

        private static Dictionary<int, PresentArea> Load()
        {
            Dictionary<int, PresentArea> areas = new Dictionary<int, PresentArea>();
            using (SqlConnection connection = new SqlConnection(PRIBENIXConfig.Instance().GetConnectionString("readOnlyConnection")))
            {
                SqlCommand command = new SqlCommand("dbo.pribenix_PresentAreas_Get", connection);
                command.CommandType = CommandType.StoredProcedure;
                connection.Open();
                using (SqlDataReader dr = command.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        PresentArea presentArea = new PresentArea();
                        // These direct casts throw InvalidCastException if a column holds a
                        // database NULL.
                        presentArea.PresentAreaID = (int)dr["PresentAreaID"];
                        presentArea.ThemeLocation = (string)dr["ThemeLocation"];
                        presentArea.DefaultTheme = (string)dr["DefaultTheme"];
                        presentArea.DefaultAppearance = (string)dr["DefaultAppearance"];
                        presentArea.EnableThemes = (bool)dr["EnableThemes"];
                        // A repeated PresentAreaID keeps the last row.
                        areas[presentArea.PresentAreaID] = presentArea;
                    }
                }
            }
            return areas;
        }
    }
}

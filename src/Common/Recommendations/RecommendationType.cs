/*
 * Serializable holder for one site-recommendation category, so that RecommendationTypes can place
 * it in its cache.
 */
using System;

namespace DalroNia.Common
{
    /// <summary>
    /// 站点推荐的类别（由数据库输入）
    /// </summary>
    [Serializable]
    public class RecommendationType
    {
        public int TypeID { get; set; }

        public int ApplicationID { get; set; }

        /// <summary>
        /// 类别名称
        /// </summary>
        public string Name { get; set; }
    }
}

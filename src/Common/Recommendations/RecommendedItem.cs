/*
 * Serializable record of one recommended piece of content. It links an item ID and its author to
 * an application and a recommendation category. RecommendedItems caches pages of these records.
 */
using System;

namespace DalroNia.Common
{
    /// <summary>
    /// 站点推荐的内容（如推荐的图片）
    /// </summary>
    [Serializable]
    public class RecommendedItem
    {
        public int RecommendID { get; set; }

        public int ApplicationID { get; set; }

        /// <summary>
        /// 推荐类别
        /// </summary>
        public int CommendTypeID { get; set; }

        /// <summary>
        /// 被推荐内容的ID
        /// </summary>
        public int ItemID { get; set; }

        public string ItemName { get; set; }

        /// <summary>
        /// 内容作者
        /// </summary>
        public int AuthorUserID { get; set; }

        public DateTime DateCreated { get; set; }
    }
}

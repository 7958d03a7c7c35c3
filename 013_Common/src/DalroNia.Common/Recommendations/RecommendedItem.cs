using System;

namespace DalroNia.Common
{
    /// <summary>
    /// 站点推荐的内容（各应用的内容，由 ApplicationID 与 ItemID 确定）
    /// </summary>
    [Serializable]
    public class RecommendedItem
    {
        /// <summary>
        /// 推荐ID
        /// </summary>
        public int RecommendedItemID { get; set; }

        /// <summary>
        /// 内容所属应用
        /// </summary>
        public int ApplicationID { get; set; }

        /// <summary>
        /// 推荐类别（如 114001 为网摘的编辑推荐）
        /// </summary>
        public int CommendTypeID { get; set; }

        /// <summary>
        /// 被推荐内容的ID
        /// </summary>
        public int ItemID { get; set; }

        /// <summary>
        /// 被推荐内容的名称
        /// </summary>
        public string ItemName { get; set; }

        /// <summary>
        /// 内容作者的用户ID
        /// </summary>
        public int AuthorUserID { get; set; }

        /// <summary>
        /// 推荐时间
        /// </summary>
        public DateTime DateCreated { get; set; }
    }
}

using System;

namespace DalroNia.Application
{
    /// <summary>
    /// 用户在某应用中的个人类别
    /// </summary>
    [Serializable]
    public class UserCategory
    {
        /// <summary>
        /// 类别ID
        /// </summary>
        public int CategoryID { get; set; }

        /// <summary>
        /// 所属用户ID
        /// </summary>
        public int UserID { get; set; }

        /// <summary>
        /// 类别名称
        /// </summary>
        public string CategoryName { get; set; } = string.Empty;

        /// <summary>
        /// 描述
        /// </summary>
        public string Description { get; set; } = string.Empty;

        /// <summary>
        /// 显示顺序
        /// </summary>
        public int DisplayOrder { get; set; }

        /// <summary>
        /// 类别中的内容数
        /// </summary>
        public int ItemCount { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime DateCreated { get; set; } = DateTime.Now;

        /// <summary>
        /// 最后更新时间
        /// </summary>
        public DateTime MostRecentUpdateDate { get; set; } = DateTime.Now;

        /// <summary>
        /// 封面内容ID
        /// </summary>
        public int FeaturedItemID { get; set; }
    }
}

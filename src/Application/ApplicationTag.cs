using System;

namespace DalroNia.Application
{
    /// <summary>
    /// 应用标签
    /// </summary>
    [Serializable]
    public class ApplicationTag
    {
        /// <summary>
        /// 标签ID
        /// </summary>
        public int TagID { get; set; }

        /// <summary>
        /// 标签名称
        /// </summary>
        public string TagName { get; set; }

        /// <summary>
        /// 使用该标签的内容数
        /// </summary>
        public int ItemCount { get; set; }

        /// <summary>
        /// 创建者
        /// </summary>
        public int UserID { get; set; }

        /// <summary>
        /// 创建者名称
        /// </summary>
        public string Author { get; set; }

        /// <summary>
        /// 最后修改时间
        /// </summary>
        public DateTime LastModified { get; set; }
    }
}

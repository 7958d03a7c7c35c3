using System;

namespace DalroNia.Application
{
    /// <summary>
    /// 站点标签：各用户同名标签的汇总
    /// </summary>
    [Serializable]
    public class SiteTag
    {
        /// <summary>
        /// 标签名称
        /// </summary>
        public string TagName { get; set; }

        /// <summary>
        /// 使用该标签的内容数
        /// </summary>
        public int ItemCount { get; set; }

        /// <summary>
        /// 使用该标签的用户数
        /// </summary>
        public int UserCount { get; set; }

        /// <summary>
        /// 最后使用时间
        /// </summary>
        public DateTime LastModified { get; set; }
    }
}

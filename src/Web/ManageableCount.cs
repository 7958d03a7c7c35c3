using System;

namespace DalroNia.Web
{
    /// <summary>
    /// 后台管理中心的一项统计（名称、数量、处理页面的链接）
    /// </summary>
    [Serializable]
    public class ManageableCount
    {
        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        public int Value { get; set; }

        /// <summary>
        /// 处理页面的链接
        /// </summary>
        public string Url { get; set; }
    }
}

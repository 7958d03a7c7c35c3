/*
 * Reads the event application's settings from the DalroNia/Event node. Instance() delegates to the
 * base class lookup. Initialize lets the base read its part first, then overrides the three fields
 * from optional attributes, and the properties return them. A missing node or attribute keeps the
 * defaults of true, 2 and 10.
 */
using System;
using System.Xml;
using DalroNia.Configuration;

namespace DalroNia.Event
{
    /// <summary>
    /// 活动应用的配置（PRIBENIX.config 的 DalroNia/Event 节点）
    /// </summary>
    [Serializable]
    public class EventConfiguration : ApplicationConfiguration
    {
        /// <summary>
        /// Defaults used when an attribute is absent.
        /// </summary>
        private bool enableAutoCreate = true;
        private int siteCategoryLevel = 2;
        private int commentsPerPage = 10;

        /// <summary>
        /// 获取实例
        /// </summary>
        public static EventConfiguration Instance()
        {
            return (EventConfiguration)Instance(typeof(EventConfiguration), true);
        }

        /// <summary>
        /// 配置节点路径
        /// </summary>
        protected override string ConfigSection
        {
            get { return "DalroNia/Event"; }
        }

        /// <summary>
        /// 读取配置
        /// </summary>
        protected override void Initialize(XmlNode node)
        {
            base.Initialize(node);
            if (node == null)
                return;
            // TryParse writes default(T) to its out argument when parsing fails. An attribute
            // value such as "abc" therefore sets enableAutoCreate to false, siteCategoryLevel to 0
            // or commentsPerPage to 0, not the initial values.
            if (node.Attributes["enableAutoCreate"] != null)
                bool.TryParse(node.Attributes["enableAutoCreate"].Value, out enableAutoCreate);
            if (node.Attributes["siteCategoryLevel"] != null)
                int.TryParse(node.Attributes["siteCategoryLevel"].Value, out siteCategoryLevel);
            if (node.Attributes["commentsPerPage"] != null)
                int.TryParse(node.Attributes["commentsPerPage"].Value, out commentsPerPage);
        }

        /// <summary>
        /// 新用户是否自动安装活动应用
        /// </summary>
        public bool EnableAutoCreate
        {
            get { return enableAutoCreate; }
        }

        /// <summary>
        /// 站点类别的层数
        /// </summary>
        public int SiteCategoryLevel
        {
            get { return siteCategoryLevel; }
        }

        /// <summary>
        /// 每页显示的照片评论数
        /// </summary>
        public int CommentsPerPage
        {
            get { return commentsPerPage; }
        }
    }
}

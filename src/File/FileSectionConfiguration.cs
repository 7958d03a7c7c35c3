/*
 * Reads the file application's settings from the DalroNia/File config node on top of the base
 * application configuration. It exposes whether new users get a file section automatically.
 */
using System;
using System.Xml;
using DalroNia.Configuration;

namespace DalroNia.File
{
    /// <summary>
    /// 文件应用的配置（PRIBENIX.config 的 DalroNia/File 节点）
    /// </summary>
    [Serializable]
    public class FileSectionConfiguration : ApplicationConfiguration
    {
        /// <summary>
        /// Defaults to true when the attribute is absent.
        /// </summary>
        private bool enableAutoCreate = true;

        /// <summary>
        /// 获取实例
        /// </summary>
        public static FileSectionConfiguration Instance()
        {
            return (FileSectionConfiguration)Instance(typeof(FileSectionConfiguration), true);
        }

        /// <summary>
        /// 配置节点路径
        /// </summary>
        protected override string ConfigSection
        {
            get { return "DalroNia/File"; }
        }

        /// <summary>
        /// 读取配置
        /// </summary>
        protected override void Initialize(XmlNode node)
        {
            base.Initialize(node);
            // bool.TryParse writes false when parsing fails, so a present but unparseable value
            // such as "1" or "yes" turns auto-creation off. "True" and "true" both parse.
            if (node != null && node.Attributes["enableAutoCreate"] != null)
                bool.TryParse(node.Attributes["enableAutoCreate"].Value, out enableAutoCreate);
        }

        /// <summary>
        /// 新用户是否自动创建文件空间
        /// </summary>
        public bool EnableAutoCreate
        {
            get { return enableAutoCreate; }
        }
    }
}

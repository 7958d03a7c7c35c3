/*
 * Wraps one provider add element: every attribute is copied into a collection, and name and type
 * are read from it once.
 */
using System;
using System.Collections.Specialized;
using System.Xml;

namespace DalroNia.Configuration
{
    /// <summary>
    /// PRIBENIX.config 中的一个数据提供者：名称、类型及其使用的连接
    /// </summary>
    public class Provider
    {
        private readonly string name;
        private readonly string type;
        private readonly NameValueCollection attributes = new NameValueCollection();

        public Provider(XmlNode node)
        {
            // All attributes stay available by name for DataProviders, e.g. connectionStringName;
            // a missing name or type attribute leaves that property null.
            foreach (XmlAttribute attribute in node.Attributes)
                attributes[attribute.Name] = attribute.Value;
            name = attributes["name"];
            type = attributes["type"];
        }

        /// <summary>
        /// 名称
        /// </summary>
        public string Name
        {
            get { return name; }
        }

        /// <summary>
        /// 类型全名（含程序集）
        /// </summary>
        public string Type
        {
            get { return type; }
        }

        /// <summary>
        /// 所有配置属性
        /// </summary>
        public NameValueCollection Attributes
        {
            get { return attributes; }
        }
    }
}

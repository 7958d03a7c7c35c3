/*
 * Reads the DalroNia/Applications section once, on the first Instance() call, and builds one
 * configuration object per add element by passing that element, as an XElement, to the named
 * type's XElement constructor, public or not. Objects are stored by the element's key, compared
 * case-insensitively, and GetConfig looks them up there; later edits to PRIBENIX.config do not
 * reach this instance.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;

using DalroNia.Common;

namespace DalroNia.Configuration
{
    /// <summary>
    /// 应用程序配置的集合：PRIBENIX.config 的 DalroNia/Applications 中每个 add 元素
    /// （key 为应用的标识，type 为配置类的类型全名）以该元素调用配置类的构造函数 (XElement)
    /// </summary>
    public class ApplicationConfigurations
    {
        private static ApplicationConfigurations _instance = null;
        private static readonly object sync = new object();

        private readonly Dictionary<string, ApplicationConfiguration> configs = new Dictionary<string, ApplicationConfiguration>(StringComparer.OrdinalIgnoreCase);

        private ApplicationConfigurations()
        {
            XmlNode section = PRIBENIXConfig.Instance().GetConfigSection("DalroNia/Applications");
            if (section == null)
                return;

            foreach (XmlNode node in section.ChildNodes)
            {
                if (node.NodeType != XmlNodeType.Element || node.Name != "add")
                    continue;

                // Both key and type attributes must be present. A repeated key keeps the last
                // element's configuration, and a type that does not derive from
                // ApplicationConfiguration stores null under its key, so GetConfig returns null
                // for it.
                string key = node.Attributes["key"].Value;
                string typeName = node.Attributes["type"].Value;
                Type type = Type.GetType(typeName);
                if (type == null)
                    throw new PRIBENIXException(ExceptionType.Configuration, typeName + " does not exist");

                configs[key] = Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { XElement.Parse(node.OuterXml) }, null) as ApplicationConfiguration;
            }
        }

        /// <summary>
        /// 获取实例（首次调用时读取全部应用的配置）
        /// </summary>
        public static ApplicationConfigurations Instance()
        {
            if (_instance == null)
            {
                lock (sync)
                {
                    if (_instance == null)
                        _instance = new ApplicationConfigurations();
                }
            }
            return _instance;
        }

        /// <summary>
        /// 获取应用的配置，未配置时返回null
        /// </summary>
        /// <param name="applicationKey">应用的标识，如"Forum"</param>
        public ApplicationConfiguration GetConfig(string applicationKey)
        {
            ApplicationConfiguration config;
            return configs.TryGetValue(applicationKey, out config) ? config : null;
        }
    }
}

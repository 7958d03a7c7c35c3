/*
 * Loads PRIBENIX.config from the site root once per process and serves it as a singleton. The
 * constructor parses the file, indexes every add element under DalroNia/Providers by its name and
 * copies every attribute of DalroNia/Core into a settings table. The typed properties read that
 * table with built-in defaults, while GetConfigSection gives other classes XPath access to the
 * same document. Connection strings are the exception: each GetConnectionString call loads
 * web.config from the same directory again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Web.Hosting;
using System.Xml;

namespace DalroNia.Configuration
{
    /// <summary>
    /// 平台配置：读取站点根目录下的 PRIBENIX.config（数据提供者、模块及全局设置）
    /// </summary>
    public class PRIBENIXConfig
    {
        /// <summary>
        /// 配置文件名
        /// </summary>
        public const string ConfigFileName = "PRIBENIX.config";

        private static PRIBENIXConfig _instance = null;
        private static readonly object sync = new object();

        /// <summary>
        /// The parsed document is kept for the life of the instance so GetConfigSection can query
        /// it later; both dictionaries ignore case, so "UserDataProvider" and "userdataprovider"
        /// find the same provider.
        /// </summary>
        private readonly XmlDocument document = new XmlDocument();
        private readonly Dictionary<string, Provider> providers = new Dictionary<string, Provider>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, string> settings = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private readonly string configFullFilePath;

        private PRIBENIXConfig(string configFullFilePath)
        {
            this.configFullFilePath = configFullFilePath;
            // With no resolver, external DTDs and entities referenced by the file are not fetched
            // while loading.
            document.XmlResolver = null;
            document.Load(configFullFilePath);

            XmlNode providersNode = GetConfigSection("DalroNia/Providers");
            if (providersNode != null)
            {
                foreach (XmlNode node in providersNode.ChildNodes)
                {
                    if (node.NodeType != XmlNodeType.Element || node.Name != "add")
                        continue;
                    Provider provider = new Provider(node);
                    // A later provider with the same name replaces an earlier one.
                    providers[provider.Name] = provider;
                }
            }

            XmlNode settingsNode = GetConfigSection("DalroNia/Core");
            if (settingsNode != null)
            {
                foreach (XmlAttribute attribute in settingsNode.Attributes)
                    settings[attribute.Name] = attribute.Value;
            }
        }

        /// <summary>
        /// 获取配置实例
        /// </summary>
        public static PRIBENIXConfig Instance()
        {
            if (_instance == null)
            {
                lock (sync)
                {
                    // The path comes from MapPath, so the first call needs a hosted application; a
                    // missing or malformed file makes the constructor throw and leaves _instance
                    // null for the next attempt.
                    if (_instance == null)
                        _instance = new PRIBENIXConfig(HostingEnvironment.MapPath("~/" + ConfigFileName));
                }
            }
            return _instance;
        }

        #region Properties

        /// <summary>
        /// 配置文件的物理路径
        /// </summary>
        public string ConfigFullFilePath
        {
            get { return configFullFilePath; }
        }

        /// <summary>
        /// 数据提供者（按名称）
        /// </summary>
        public Dictionary<string, Provider> Providers
        {
            get { return providers; }
        }

        /// <summary>
        /// 版本信息
        /// </summary>
        public string DalroNiaVersionInfo
        {
            get { return GetSetting("versionInfo", "PRIBENIX 3.2"); }
        }

        /// <summary>
        /// 是否启用分布式存储
        /// </summary>
        public bool EnableDistributedStorage
        {
            // bool.Parse accepts only "true" or "false" in any case, with surrounding spaces; any
            // other value in the settings throws on every read of this property.
            get { return bool.Parse(GetSetting("enableDistributedStorage", "false")); }
        }

        /// <summary>
        /// 是否启用表情
        /// </summary>
        public bool EnableEmoticon
        {
            get { return bool.Parse(GetSetting("enableEmoticon", "true")); }
        }

        /// <summary>
        /// 是否启用防盗链
        /// </summary>
        public bool EnableAntiLeech
        {
            get { return bool.Parse(GetSetting("enableAntiLeech", "false")); }
        }

        /// <summary>
        /// 友情链接图片的存放路径
        /// </summary>
        public string LinkImagesPath
        {
            get { return GetSetting("linkImagesPath", "~/Uploads/LinkImages/"); }
        }

        /// <summary>
        /// 广告资源（广告位示意图）的存放路径
        /// </summary>
        public string AdvertisingResourcePath
        {
            get { return GetSetting("advertisingResourcePath", "~/Uploads/Advertisings/"); }
        }

        /// <summary>
        /// 临时附件的存放路径
        /// </summary>
        public string TemporaryAttachmentPath
        {
            get { return GetSetting("temporaryAttachmentPath", "~/Uploads/TemporaryAttachments/"); }
        }

        #endregion

        /// <summary>
        /// 获取配置节点，如"DalroNia/BookmarkEventExtensionModules"
        /// </summary>
        public XmlNode GetConfigSection(string nodePath)
        {
            // Paths start at the document root, so they begin with the root element's name, e.g.
            // "DalroNia/Search"; null is returned when nothing matches.
            return document.SelectSingleNode(nodePath);
        }

        /// <summary>
        /// 获取web.config中的连接字符串。直接读取文件，安装向导写入后无需重启即可生效
        /// </summary>
        public string GetConnectionString(string name)
        {
            XmlDocument webConfig = new XmlDocument();
            webConfig.XmlResolver = null;
            // web.config is expected beside PRIBENIX.config, since the directory comes from
            // configFullFilePath.
            webConfig.Load(Path.Combine(Path.GetDirectoryName(configFullFilePath), "web.config"));
            // The name goes between single quotes in the XPath; an entry that is not found gives
            // null rather than an exception.
            XmlElement node = webConfig.SelectSingleNode(string.Format("configuration/connectionStrings/add[@name='{0}']", name)) as XmlElement;
            return node == null ? null : node.GetAttribute("connectionString");
        }

        private string GetSetting(string name, string defaultValue)
        {
            string value;
            // The default is used only when the attribute is absent, so an empty attribute yields
            // an empty string.
            return settings.TryGetValue(name, out value) ? value : defaultValue;
        }
    }
}

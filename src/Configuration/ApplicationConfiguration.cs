/*
 * Base class for per-application settings that share five common values: an enable flag, two
 * record limits, a cacheable page count and a theme directory. A subclass gets its values by one
 * of two paths. Instance(Type, bool) builds it through its non-public parameterless constructor,
 * lets Initialize read the XmlNode at its ConfigSection and caches the result against the
 * PRIBENIX.config file. ApplicationConfigurations instead calls the XElement constructor for each
 * Applications entry. Both paths parse the same attributes and leave ApplicationElement holding
 * the source element, from which subclasses read further children.
 */
using System;
using System.Xml;
using System.Xml.Linq;

using DalroNia.Caching;
using DalroNia.Common;

namespace DalroNia.Configuration
{
    /// <summary>
    /// 应用程序配置的基类。两种读取方式：
    /// 由 Instance(Type, bool) 读取 PRIBENIX.config 中 ConfigSection 所指的节点并调用 Initialize(XmlNode)；
    /// 或由 ApplicationConfigurations 以 DalroNia/Applications 中的元素调用构造函数 (XElement)。
    /// </summary>
    public abstract class ApplicationConfiguration
    {
        private const string CacheKeyPrefix = "ApplicationConfiguration:";

        private XElement applicationElement;
        /// <summary>
        /// Defaults used when an attribute is absent. A present attribute that fails to parse sets
        /// the field to false or 0 rather than keeping the default, because TryParse always writes
        /// its out argument.
        /// </summary>
        private bool enabled = true;
        private int primaryMaxRecords = 1000;
        private int secondaryMaxRecords = 100;
        private int cacheablePageCount = 5;
        private string themeLocation = null;

        protected ApplicationConfiguration()
        {
        }

        /// <param name="xElement">PRIBENIX.config 中该应用的元素</param>
        protected ApplicationConfiguration(XElement xElement)
        {
            // Kept even when null, in which case ApplicationElement is null and every default
            // applies.
            applicationElement = xElement;
            if (xElement == null)
                return;

            XAttribute attribute = xElement.Attribute("enable");
            if (attribute != null)
                bool.TryParse(attribute.Value, out enabled);
            attribute = xElement.Attribute("primaryMaxRecords");
            if (attribute != null)
                int.TryParse(attribute.Value, out primaryMaxRecords);
            attribute = xElement.Attribute("secondaryMaxRecords");
            if (attribute != null)
                int.TryParse(attribute.Value, out secondaryMaxRecords);
            attribute = xElement.Attribute("cacheablePageCount");
            if (attribute != null)
                int.TryParse(attribute.Value, out cacheablePageCount);
            attribute = xElement.Attribute("themeLocation");
            if (attribute != null)
                themeLocation = attribute.Value;
        }

        #region Instance

        /// <summary>
        /// 获取配置：读取 ConfigSection 所指的节点，创建 type 的实例并调用 Initialize；
        /// 使用缓存时，配置文件修改后缓存失效
        /// </summary>
        protected static ApplicationConfiguration Instance(Type type, bool useCache)
        {
            // One cache entry per configuration type, keyed by the prefix followed by the
            // subclass's namespace-qualified name.
            string cacheKey = CacheKeyPrefix + type.FullName;
            PRIBENIXCacheManager cache = PRIBENIXCacheManagerFactory.GetCacheManager(CacheManagerNames.Instance().Configuration());

            // With useCache false the cached value is ignored, but a new object is still built and
            // stored, replacing the entry for later cached calls.
            ApplicationConfiguration config = useCache ? cache.Get(cacheKey) as ApplicationConfiguration : null;
            if (config == null)
            {
                // The true argument lets Activator use a non-public parameterless constructor such
                // as the protected one here; a type that does not derive from this class gives
                // null and a configuration exception.
                config = Activator.CreateInstance(type, true) as ApplicationConfiguration;
                if (config == null)
                    throw new PRIBENIXException(ExceptionType.Configuration, type.FullName + " is not an ApplicationConfiguration");

                PRIBENIXConfig pribenixConfig = PRIBENIXConfig.Instance();
                // ConfigSection is read on the new object because it is a virtual member of the
                // subclass; with no section Initialize receives null and the defaults stay.
                XmlNode node = string.IsNullOrEmpty(config.ConfigSection) ? null : pribenixConfig.GetConfigSection(config.ConfigSection);
                config.Initialize(node);
                // Set only after Initialize, so an Initialize override sees ApplicationElement as
                // null on this path and must read the node instead.
                if (node != null)
                    config.applicationElement = XElement.Parse(node.OuterXml);

                // The cache entry is tied to the configuration file's path.
                cache.Add(cacheKey, config, pribenixConfig.ConfigFullFilePath);
            }
            return config;
        }

        #endregion

        /// <summary>
        /// PRIBENIX.config 中该应用的节点路径，如"DalroNia/Bookmark"
        /// </summary>
        protected virtual string ConfigSection
        {
            get { return null; }
        }

        /// <summary>
        /// 读取节点中公共的设置（enable、primaryMaxRecords、secondaryMaxRecords、cacheablePageCount、themeLocation）
        /// </summary>
        protected virtual void Initialize(XmlNode node)
        {
            // Without a node, or a node with no attributes, every field keeps its default.
            if (node == null || node.Attributes == null)
                return;

            XmlAttributeCollection attributes = node.Attributes;
            if (attributes["enable"] != null)
                bool.TryParse(attributes["enable"].Value, out enabled);
            if (attributes["primaryMaxRecords"] != null)
                int.TryParse(attributes["primaryMaxRecords"].Value, out primaryMaxRecords);
            if (attributes["secondaryMaxRecords"] != null)
                int.TryParse(attributes["secondaryMaxRecords"].Value, out secondaryMaxRecords);
            if (attributes["cacheablePageCount"] != null)
                int.TryParse(attributes["cacheablePageCount"].Value, out cacheablePageCount);
            if (attributes["themeLocation"] != null)
                themeLocation = attributes["themeLocation"].Value;
        }

        #region Properties

        /// <summary>
        /// 应用程序ID
        /// </summary>
        public virtual int ApplicationID
        {
            get { return 0; }
        }

        /// <summary>
        /// 是否启用
        /// </summary>
        public bool Enabled
        {
            get { return enabled; }
            set { enabled = value; }
        }

        /// <summary>
        /// PRIBENIX.config 中该应用的元素（各应用从中读取自己的子元素，如 eventExtensionModules）
        /// </summary>
        public XElement ApplicationElement
        {
            get { return applicationElement; }
        }

        /// <summary>
        /// 主要列表最多缓存的ID数
        /// </summary>
        public int PrimaryMaxRecords
        {
            get { return primaryMaxRecords; }
        }

        /// <summary>
        /// 次要列表（如评论）最多缓存的ID数
        /// </summary>
        public int SecondaryMaxRecords
        {
            get { return secondaryMaxRecords; }
        }

        /// <summary>
        /// 一次缓存的页数：页码不大于此数时从缓存的ID中分页
        /// </summary>
        public int CacheablePageCount
        {
            get { return cacheablePageCount; }
        }

        /// <summary>
        /// 主题所在目录；未设置时为频道的主题目录
        /// </summary>
        public string ThemeLocation
        {
            get
            {
                if (!string.IsNullOrEmpty(themeLocation))
                    return themeLocation;
                // When themeLocation was absent or empty, the theme directory is taken on each
                // read from the channel presentation area.
                return PresentAreas.GetPresentArea(PresentAreaIDs.Instance().Channel(), true).ThemeLocation;
            }
        }

        #endregion
    }
}

/*
 * Looks up localized strings loaded from one XML file per language. They are kept in a
 * process-wide table for the life of the application. A lookup tries the requested language, then
 * the site language, and finally returns the name itself. Each language file is read at most once,
 * and an empty table is kept for a missing file.
 */
using System.Collections.Generic;
using System.Web.Hosting;
using System.Xml;

namespace DalroNia.Common
{
    /// <summary>
    /// 多语言资源字符串：~/Languages/{语言}/Resources.xml 中的 &lt;resource name="..."&gt;，各应用的资源也在其中
    /// </summary>
    public static class ResourceManager
    {
        private static readonly Dictionary<string, Dictionary<string, string>> languages = new Dictionary<string, Dictionary<string, string>>();

        /// <summary>
        /// 站点语言的资源字符串
        /// </summary>
        public static string GetString(string name)
        {
            return GetString(name, SiteSettingsManager.GetSiteSettings().Language);
        }

        /// <summary>
        /// 指定语言的资源字符串，该语言没有时取站点语言，都没有时返回名称本身
        /// </summary>
        public static string GetString(string name, string language)
        {
            string value;
            if (GetResources(language).TryGetValue(name, out value))
                return value;
            if (GetResources(SiteSettingsManager.GetSiteSettings().Language).TryGetValue(name, out value))
                return value;
            return name;
        }

        /// <summary>
        /// 应用程序的资源字符串
        /// </summary>
        public static string GetString(string name, string language, int applicationID)
        {
            return GetString(name, language);
        }

        private static Dictionary<string, string> GetResources(string language)
        {
            // The lock covers loading as well as lookup, so concurrent first requests for a
            // language read the file only once. Every later lookup also takes this lock.
            lock (languages)
            {
                Dictionary<string, string> resources;
                // A null language is stored under the empty-string key, because Dictionary keys
                // cannot be null.
                if (!languages.TryGetValue(language ?? string.Empty, out resources))
                {
                    resources = new Dictionary<string, string>();
                    string path = HostingEnvironment.MapPath("~/Languages/" + language + "/Resources.xml");
                    // A missing language or file produces an empty table that is still cached.
                    // That file is not checked again while the process runs.
                    if (!string.IsNullOrEmpty(language) && System.IO.File.Exists(path))
                    {
                        XmlDocument document = new XmlDocument();
                        document.Load(path);
                        foreach (XmlElement node in document.SelectNodes("root/resource"))
                            resources[node.GetAttribute("name")] = node.InnerText;
                    }
                    languages[language ?? string.Empty] = resources;
                }
                return resources;
            }
        }
    }
}

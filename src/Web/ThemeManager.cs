/*
 * Finds view files and appearance lists for themes stored under a location that each subclass
 * supplies through ThemeLocation. GetViewPath first checks a per-instance cache keyed theme|view.
 * On a miss, WalkThemes tries the theme, then each parent named in its cached ThemeConfiguration,
 * then the default folder; GetViewPath throws when nothing matches. GetAppearanceDictionary scans
 * every theme folder's Theme.config for appearance entries and keeps the list in a shared
 * configuration cache. GetThemeAppearance reads that list by theme@name.
 */
using System;
using System.Collections;
using System.Configuration;
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Web.Hosting;

using DalroNia.Common;
using DalroNia.Configuration;
using DalroNia.Caching;
using System.Xml;

namespace DalroNia.Web
{
    public abstract class ThemeManagerBase 
    {
        /// <summary>
        /// Static, so every subclass shares one cache manager. The cache keys include
        /// ThemeLocation, which keeps each subclass's appearance list separate.
        /// </summary>
        private static readonly PRIBENIXCacheManager CacheManager =PRIBENIXCacheManagerFactory.GetCacheManager(CacheManagerNames.Instance().Configuration());

        protected abstract string ThemeLocation { get; }

        VirtualPathProvider _vpp;

        /// <summary>
        /// Defaults lazily to the hosting environment's provider. A provider assigned through the
        /// setter is used for all file-existence checks instead.
        /// </summary>
        protected VirtualPathProvider VirtualPathProvider
        {
            get
            {
                if (_vpp == null)
                    _vpp = HostingEnvironment.VirtualPathProvider;
                return _vpp;
            }
            set { _vpp = value; }
        }

        /// <summary>
        /// Gets the path to a specified view using the supplied skin name.
        /// </summary>
        /// <param name="themeName">Skin Name. Use "Default" to use default view.</param>
        /// <param name="viewName">View Name</param>
        /// <returns>Site relative path to view.</returns>
        public string GetViewPath(string themeName, string viewName)
        {
            // The key joins theme and view with '|', so theme blue and view Home.ascx are cached
            // under blue|Home.ascx. The lock guards only each dictionary access; the walk itself
            // runs unlocked.
            string skinKey = themeName + "|" + viewName;
            string viewPath = null;
            lock (SkinDictionary)
                SkinDictionary.TryGetValue(skinKey, out viewPath);
            if (viewPath == null)
            {
                viewPath = WalkThemes(themeName, viewName);
                // Only found paths are cached. A missing view is walked again on every call and
                // throws PRIBENIXException with ViewNotFound each time.
                if(viewPath!=null)
                    lock (SkinDictionary)
                        SkinDictionary[skinKey] = viewPath;
                else
                    throw new PRIBENIXException(ExceptionType.ViewNotFound, String.Format("The Skin {0} could not be found", viewName));
            }
            return viewPath;
        }

        /// <summary>
        /// Find the path to a specified view using the supplied skin.
        /// </summary>
        /// <param name="themeName">Skin</param>
        /// <param name="viewName">View to locate.</param>
        /// <returns>Site relative path to view.</returns>
        protected string WalkThemes(string themeName, string viewName)
        {
            string viewPath = null;

            // Example: for theme blue with parent base and view Home.ascx, the loop checks
            // {ThemeLocation}blue/Home.ascx and then base/Home.ascx. When base has no parent, the
            // search falls through to default/Home.ascx below.
            while (true)
            {
                ThemeConfiguration themeConfig = this.GetThemeConfiguration(themeName);
                if (themeConfig == null)
                {
                    break;
                }

                // ThemeLocation is concatenated directly, so it must end with '/'.
                viewPath = ThemeLocation + themeName + "/" + viewName;

                if (VirtualPathProvider.FileExists(viewPath))
                {
                    break;
                }
                else if (themeConfig.HasParent)
                {
                    // The loop repeats the file check in the parent's folder, then uses the
                    // parent's own configuration to decide the next step.
                    themeName = themeConfig.Parent;
                }
                else
                {
                    viewPath = null;
                    break;
                }
            }

            if (viewPath == null) //如果，在相应主题中找不到，则到Default文件夹中寻找
            {
                // The default folder is tried once, even if the walk already passed through it. A
                // null result here makes GetViewPath throw.
                viewPath = ThemeLocation + "default/" + viewName;
                if(!VirtualPathProvider.FileExists(viewPath))
                    viewPath = null;
            }
            return viewPath;
        }

        #region Theme Configuration

        /// <summary>
        /// Per-instance caches. SkinDictionary maps theme|view to found paths, and
        /// ThemeConfigurationDictionary maps theme names to parsed configurations. Neither cache
        /// ever removes an entry.
        /// </summary>
        private Dictionary<string, string> SkinDictionary = new Dictionary<string, string>();
        private Dictionary<string, ThemeConfiguration> ThemeConfigurationDictionary = new Dictionary<string, ThemeConfiguration>();


        /// <summary>
        /// Get the configuration for the specified skin
        /// </summary>
        /// <param name="name">Skin name</param>
        /// <returns>Configuration for the specified skin</returns>
        public ThemeConfiguration GetThemeConfiguration(string name)
        {
            ThemeConfiguration themeConfig = null;

            lock (ThemeConfigurationDictionary)
                ThemeConfigurationDictionary.TryGetValue(name, out themeConfig);
            if (themeConfig == null)
            {
                // Create returns an object even when Theme.config is absent, so an unknown name is
                // cached as a theme with no parent.
                themeConfig = ThemeConfiguration.Create(name, this.ThemeLocation);
                lock (ThemeConfigurationDictionary)
                    ThemeConfigurationDictionary[name] = themeConfig;
            }

            return themeConfig;
        }
        
        #endregion

        #region Appearance

        public SortedList<string, ThemeAppearance> GetAppearanceDictionary()
        {
            // The key is built from ThemeLocation, so each subclass keeps its own list in the
            // shared cache.
            string key = String.Format("ThemeAppearance:{0}", this.ThemeLocation);
            SortedList<string, ThemeAppearance> appearances = CacheManager.Get(key) as SortedList<string, ThemeAppearance>;
            if (appearances == null)
            {
                appearances = new SortedList<string, ThemeAppearance>();
                String appDir = HttpContext.Current.Server.MapPath(this.ThemeLocation);
                DirectoryInfo dir = new DirectoryInfo(appDir);
                string themeConfigPath;
                XmlDocument themeConfigDoc;
                XmlNode node;
                ThemeAppearance appearance;
                XmlAttribute attricute;

                // Every subdirectory must contain Theme.config, because XmlDocument.Load throws
                // when the file is missing. XmlResolver is set to null, so external references in
                // the file are not resolved.
                foreach (DirectoryInfo themeDirInfo in dir.GetDirectories())
                { 
                    themeConfigPath = Path.Combine(themeDirInfo.FullName, "Theme.config");
                    themeConfigDoc = new XmlDocument();
                    themeConfigDoc.XmlResolver = null;
                    themeConfigDoc.Load(themeConfigPath);
                    node = themeConfigDoc.SelectSingleNode("theme/appearances");
                    if (node != null)
                    {
                        foreach (XmlNode childNode in node.ChildNodes)
                        {
                            // Element names are matched ignoring letter case, comments are
                            // skipped, and other child elements are ignored.
                            if (childNode.NodeType != XmlNodeType.Comment && childNode.Name.Equals("appearance", StringComparison.CurrentCultureIgnoreCase))
                            {
                                appearance = new ThemeAppearance();
                                appearance.Theme = themeDirInfo.Name;
                                attricute = childNode.Attributes["name"];
                                if (attricute != null)
                                    appearance.Name = attricute.Value;
                                attricute = childNode.Attributes["title"];
                                if (attricute != null)
                                    appearance.Title = attricute.Value;
                                attricute = childNode.Attributes["css"];
                                if (attricute != null)
                                {
                                    appearance.Css = attricute.Value;
                                    // A css value without the .css extension gets it appended, so
                                    // "dark" becomes "dark.css".
                                    if (!appearance.Css.EndsWith(".css"))
                                        appearance.Css += ".css";
                                }
                                attricute = childNode.Attributes["description"];
                                if (attricute != null)
                                    appearance.Description = attricute.Value;
                                attricute = childNode.Attributes["previewImage"];
                                if (attricute != null)
                                    appearance.PreviewImage = attricute.Value;
                                attricute = childNode.Attributes["previewLargeImage"];
                                if (attricute != null)
                                    appearance.PreviewLargeImage = attricute.Value;

                                // When two entries share a Key, the first one read is kept.
                                if (!appearances.ContainsKey(appearance.Key))
                                    appearances[appearance.Key] = appearance;
                            }
                        }
                    }
                }
                // The finished list is stored under the key, so later calls skip the directory
                // scan for as long as it stays cached.
                CacheManager.Max(key, appearances);
            }
            return appearances;
        }

        public ThemeAppearance GetThemeAppearance(string theme, string appearanceName)
        {
            // Looks up the key "theme@appearanceName". It finds an entry only when
            // ThemeAppearance.Key has that form, and returns null otherwise.
            string key = String.Format("{0}@{1}", theme, appearanceName);
            SortedList<string, ThemeAppearance> appearances = GetAppearanceDictionary();
            if (appearances.ContainsKey(key))
                return appearances[key];
            return null;
        }


        #endregion
    }

    /// <summary>
    /// Singleton subclass for user-domain themes. Its ThemeLocation comes from
    /// UserDomainConfiguration, so its view cache and appearance list are separate from the
    /// forum's.
    /// </summary>
    public class UserDomainThemeManager : ThemeManagerBase
    {
        private static UserDomainThemeManager self = null;

        private UserDomainThemeManager()
        { 
        }

        public static UserDomainThemeManager Instance()
        {
            if (self == null)
                self = new UserDomainThemeManager();
            return self;
        }

        protected override string ThemeLocation
        {
            get { return UserDomainConfiguration.Instance().ThemeLocation; }
        }
    }

}

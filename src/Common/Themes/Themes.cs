/*
 * Finds the themes of a presentation area by scanning the mapped theme location. Each subdirectory
 * holding a Theme.config becomes a Theme, and its appearance elements become ThemeAppearances.
 * GetThemes caches the full list per area, then optionally narrows it to the area's default theme.
 * GetTheme and GetThemeAppearance search that result by name, ignoring case. All three return null
 * when the area or the item is not found.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Web.Hosting;
using System.Xml;

using DalroNia.Caching;
using DalroNia.Configuration;

namespace DalroNia.Common
{
    /// <summary>
    /// 呈现区域的主题：主题位置（PresentArea.ThemeLocation）下每个带有 Theme.config 的目录是一个主题，
    /// Theme.config 的 theme/appearances/appearance 是它的皮肤
    /// </summary>
    public static class Themes
    {
        /// <summary>
        /// One cache manager is obtained when the type initializes and is shared by all calls.
        /// </summary>
        private static readonly PRIBENIXCacheManager CacheManager = PRIBENIXCacheManagerFactory.GetCacheManager(CacheManagerNames.Instance().Configuration());

        /// <summary>
        /// 获取呈现区域的主题
        /// </summary>
        /// <param name="onlyEnabled">只取启用的主题：呈现区域不允许选择主题时只有默认主题</param>
        /// <param name="isCacheable">是否使用缓存</param>
        public static IList<Theme> GetThemes(int presentAreaID, bool onlyEnabled, bool isCacheable)
        {
            // An unknown area gives null. An area with no themes gives an empty list instead.
            PresentArea presentArea = PresentAreas.GetPresentArea(presentAreaID, true);
            if (presentArea == null)
                return null;

            // The key is per area; area 3 uses "Themes:3".
            string cacheKey = "Themes:" + presentAreaID;
            // With isCacheable false the cache is neither read nor written. A miss, or an entry
            // that is not a List<Theme>, triggers a reload.
            List<Theme> themes = isCacheable ? CacheManager.Get(cacheKey) as List<Theme> : null;
            if (themes == null)
            {
                themes = LoadThemes(presentArea);
                if (isCacheable)
                    CacheManager.Add(cacheKey, themes, PRIBENIXCacheManager.CachingExpirationType.RelativelyStable);
            }

            // When the area disallows theme choice, FindAll returns a new list holding only the
            // default theme, so the cached full list stays unfiltered. If the default directory is
            // absent, that list is empty.
            if (onlyEnabled && !presentArea.EnableThemes)
                return themes.FindAll(t => string.Equals(t.DirectoryName, presentArea.DefaultTheme, StringComparison.OrdinalIgnoreCase));
            // When caching, this is the same list object held in the cache.
            return themes;
        }

        /// <summary>
        /// 获取呈现区域的主题，不存在时返回null
        /// </summary>
        public static Theme GetTheme(int presentAreaID, string themeName, bool onlyEnabled, bool isCacheable)
        {
            IList<Theme> themes = GetThemes(presentAreaID, onlyEnabled, isCacheable);
            // A null or empty theme name returns null without scanning.
            if (themes == null || string.IsNullOrEmpty(themeName))
                return null;
            foreach (Theme theme in themes)
            {
                if (string.Equals(theme.DirectoryName, themeName, StringComparison.OrdinalIgnoreCase))
                    return theme;
            }
            return null;
        }

        /// <summary>
        /// 获取主题的皮肤，不存在时返回null
        /// </summary>
        public static ThemeAppearance GetThemeAppearance(int presentAreaID, string themeName, string appearanceName, bool onlyEnabled, bool isCacheable)
        {
            Theme theme = GetTheme(presentAreaID, themeName, onlyEnabled, isCacheable);
            if (theme == null)
                return null;
            // Find returns null when no appearance name matches.
            return theme.Appearances.Find(a => string.Equals(a.Name, appearanceName, StringComparison.OrdinalIgnoreCase));
        }

        #region 读取主题

        private static List<Theme> LoadThemes(PresentArea presentArea)
        {
            List<Theme> themes = new List<Theme>();
            // MapPath turns the virtual location into a physical path. A missing directory yields
            // an empty list, which is cached like any other result.
            string location = HostingEnvironment.MapPath(presentArea.ThemeLocation);
            if (location == null || !Directory.Exists(location))
                return themes;

            foreach (string directory in Directory.GetDirectories(location))
            {
                // Subdirectories without Theme.config are not themes and are skipped.
                string configPath = Path.Combine(directory, "Theme.config");
                if (!System.IO.File.Exists(configPath))
                    continue;

                XmlDocument document = new XmlDocument();
                // With no resolver, external DTDs and entities referenced by the file are not
                // fetched.
                document.XmlResolver = null;
                // Load throws on malformed XML. The exception leaves the method, so nothing is
                // cached for that call.
                document.Load(configPath);
                XmlElement root = document.DocumentElement;

                Theme theme = new Theme();
                theme.DirectoryName = Path.GetFileName(directory);
                // Only the exact lowercase string "true" enables print CSS; "True" gives false.
                theme.EnablePrintCSS = root.GetAttribute("enablePrintCSS") == "true";
                // A defaultAppearance attribute wins even when it is empty. Without it, the area's
                // default appearance name is used.
                theme.DefaultAppearanceName = root.HasAttribute("defaultAppearance") ? root.GetAttribute("defaultAppearance") : presentArea.DefaultAppearance;
                // The XPath is relative to the root element. GetAttribute returns an empty string
                // for absent attributes, so the appearance fields are never null.
                foreach (XmlElement node in root.SelectNodes("appearances/appearance"))
                {
                    ThemeAppearance appearance = new ThemeAppearance();
                    appearance.Theme = theme.DirectoryName;
                    appearance.Name = node.GetAttribute("name");
                    appearance.Title = node.GetAttribute("title");
                    appearance.Css = node.GetAttribute("css");
                    appearance.Description = node.GetAttribute("description");
                    appearance.PreviewImage = node.GetAttribute("previewImage");
                    appearance.PreviewLargeImage = node.GetAttribute("previewLargeImage");
                    appearance.LogoUrl = node.GetAttribute("logoUrl");
                    theme.Appearances.Add(appearance);
                }
                themes.Add(theme);
            }
            return themes;
        }

        #endregion
    }
}

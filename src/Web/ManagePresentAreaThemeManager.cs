/*
 * Theme manager for the site's management area, exposed as one shared instance. Theme and
 * appearance names come from the site settings, with PresentArea defaults when blank. Saving
 * writes both values back through the admin copy of the settings. Only administrators or content
 * administrators may manage the theme.
 */
using DalroNia.Common;
using DalroNia.Configuration;
using System.Web.Mvc;
using System.Collections.Generic;

namespace DalroNia.Web
{
    /// <summary>
    /// 管理版块的主题和外观管理器
    /// </summary>
    public class ManagePresentAreaThemeManager : PresentAreaThemeManager
    {
        private ManagePresentAreaThemeManager()
        { }

        /// <summary>
        /// 获取实例
        /// </summary>
        /// <returns></returns>
        public static ManagePresentAreaThemeManager Instance()
        {
            return _instance;
        }

        /// <summary>
        /// 获取当前页面应使用的主题名
        /// </summary>
        public override string GetSelectedThemeName(ControllerContext controllerContext)
        {
            // The controller context is not consulted, so every management page uses the same
            // site-wide theme.
            string themeName = SiteSettingsManager.GetSiteSettings().ManageTheme;
            if (string.IsNullOrEmpty(themeName))
                themeName = PresentArea.DefaultTheme;
            return themeName;
        }

        /// <summary>
        /// 获取当前页面选择的主题的外观名
        /// </summary>
        public override string GetSelectedThemeAppearanceName(ControllerContext controllerContext)
        {
            string themeAppearanceName = SiteSettingsManager.GetSiteSettings().ManageThemeAppearance;
            if (string.IsNullOrEmpty(themeAppearanceName))
                themeAppearanceName = PresentArea.DefaultAppearance;
            return themeAppearanceName;
        }

        /// <summary>
        /// 保存相关设置
        /// </summary>
        /// <param name="controllerContext"></param>
        /// <param name="themeName"></param>
        /// <param name="themeAppearanceName"></param>
        public override void SavaThemeAndAppearance(ControllerContext controllerContext, string themeName, string themeAppearanceName)
        {
            // Loads the admin copy of the settings, overwrites both values together and saves.
            // Passing null or empty clears a setting, and the read side then falls back to the
            // default.
            SiteSettings siteSettings = SiteSettingsManager.GetSiteSettingsForAdmin();
            siteSettings.ManageTheme = themeName;
            siteSettings.ManageThemeAppearance = themeAppearanceName;
            SiteSettingsManager.Save(siteSettings);
        }

        public override bool HasThemeManagerPermission(int ownerID, User user)
        {
            if (user == null)
                return false;

            // ownerID plays no part: any administrator or content administrator passes, and
            // everyone else, including a null user, is refused.
            if (user.IsAdministrator || user.IsContentAdministrator)
                return true;

            return false;
        }

        private IList<string> layoutModes = null;
        /// <summary>
        /// 布局模式
        /// </summary>
        public override IList<string> LayoutModes
        {
            get
            {
                // The management area offers a single layout mode, "1", created on first read.
                if (layoutModes == null)
                    layoutModes = new List<string>() { "1" };

                return layoutModes;
            }
        }

        /// <summary>
        /// 板块编号
        /// </summary>
        public override int PresentAreaID
        {
            get { return PresentAreaIDs.Instance().Manage(); }
        }

        /// <summary>
        /// Created when the class is first initialized, before Instance() can return it. The
        /// private constructor keeps this the only instance.
        /// </summary>
        private static volatile ManagePresentAreaThemeManager _instance = new ManagePresentAreaThemeManager();
    }
}

/*
 * Picks the theme and appearance for personal-space pages from the space owner's saved choices,
 * and saves new choices. Both getters read the owner from userDomainName only when the present
 * area enables themes. A saved value is accepted only if it checks out: the theme folder must hold
 * Theme.config, and UserDomainThemeManager must know the appearance for that theme. Otherwise the
 * getters fall back to the present area's defaults, and ThemeViewEngine uses the resulting theme
 * name to locate views.
 */
using System;
using System.Collections.Generic;
using System.Web.Hosting;
using System.Web.Mvc;

using DalroNia.Common;
using DalroNia.Configuration;

namespace DalroNia.Web
{
    /// <summary>
    /// 个人空间的主题和皮肤管理器：呈现区域启用主题时使用空间主人选择的主题和皮肤，否则使用呈现区域的默认主题和皮肤
    /// </summary>
    public class UserDomainPresentAreaThemeManager : PresentAreaThemeManager
    {
        /// <summary>
        /// Filled on the first read of LayoutModes and kept for the lifetime of the singleton.
        /// </summary>
        private IList<string> layoutModes = null;

        private UserDomainPresentAreaThemeManager()
        {
        }

        /// <summary>
        /// 获取实例
        /// </summary>
        public static UserDomainPresentAreaThemeManager Instance()
        {
            return _instance;
        }

        /// <summary>
        /// 呈现区域ID
        /// </summary>
        public override int PresentAreaID
        {
            get { return PresentAreaIDs.Instance().UserDomain(); }
        }

        /// <summary>
        /// 获取当前页面应使用的主题名
        /// </summary>
        public override string GetSelectedThemeName(ControllerContext controllerContext)
        {
            string themeName = null;
            // When themes are disabled the owner is never looked up, so a missing owner does not
            // throw here.
            if (PresentArea.EnableThemes)
            {
                User domainUser = GetCurrentDomainUser(controllerContext);
                if (IsThemeInstalled(domainUser.Theme))
                    themeName = domainUser.Theme;
            }

            // This fallback also covers an owner with no theme set, or with a theme that is not
            // installed.
            if (string.IsNullOrEmpty(themeName))
                themeName = PresentArea.DefaultTheme;

            return themeName;
        }

        /// <summary>
        /// 获取当前页面选择的主题的皮肤名
        /// </summary>
        public override string GetSelectedThemeAppearanceName(ControllerContext controllerContext)
        {
            string themeAppearanceName = null;
            if (PresentArea.EnableThemes)
            {
                User domainUser = GetCurrentDomainUser(controllerContext);
                // The appearance is checked apart from the theme: an installed theme with an
                // unknown appearance keeps the owner's theme but gets the default appearance.
                if (IsThemeInstalled(domainUser.Theme) && !string.IsNullOrEmpty(domainUser.ThemeAppearance)
                    && UserDomainThemeManager.Instance().GetThemeAppearance(domainUser.Theme, domainUser.ThemeAppearance) != null)
                    themeAppearanceName = domainUser.ThemeAppearance;
            }

            if (string.IsNullOrEmpty(themeAppearanceName))
                themeAppearanceName = PresentArea.DefaultAppearance;

            return themeAppearanceName;
        }

        /// <summary>
        /// 保存空间主人选择的主题和皮肤
        /// </summary>
        public override void SavaThemeAndAppearance(ControllerContext controllerContext, string themeName, string themeAppearanceName)
        {
            // Values are stored as given, with no install check. The getters fall back to the
            // defaults when the values are not valid.
            User domainUser = GetCurrentDomainUser(controllerContext);
            domainUser.Theme = themeName;
            domainUser.ThemeAppearance = themeAppearanceName;
            Users.UpdateThemeAppearance(domainUser);
        }

        /// <summary>
        /// 空间主人和管理员可以管理主题
        /// </summary>
        public override bool HasThemeManagerPermission(int ownerID, User user)
        {
            if (user == null)
                return false;

            // Content administrators may manage any space; other users may manage only the space
            // whose owner ID matches their own.
            return user.IsContentAdministrator || ownerID == user.UserID;
        }

        /// <summary>
        /// 布局模式
        /// </summary>
        public override IList<string> LayoutModes
        {
            get
            {
                // Builds a list holding the single entry "13", and returns that same instance on
                // later calls.
                if (layoutModes == null)
                    layoutModes = new List<string>() { "13" };

                return layoutModes;
            }
        }

        /// <summary>
        /// 主题是否已安装（主题目录中有 Theme.config）
        /// </summary>
        private bool IsThemeInstalled(string themeName)
        {
            // The path is built by plain concatenation, so ThemeLocation must end with a
            // separator. A null or empty name never counts as installed.
            return !string.IsNullOrEmpty(themeName) && HostingEnvironment.VirtualPathProvider.FileExists(PresentArea.ThemeLocation + themeName + "/Theme.config");
        }

        /// <summary>
        /// 获取当前空间的主人，不存在时抛出 ExceptionType.UserSpecifiedNotFound
        /// </summary>
        private User GetCurrentDomainUser(ControllerContext controllerContext)
        {
            // Repeats the owner lookup and error of UserDomainAuthorizeAttribute on each getter
            // call.
            string userDomainName = controllerContext.GetParameterFromRouteDateOrQueryString("userDomainName");
            User domainUser = Users.GetUser(userDomainName);
            if (domainUser == null)
                throw new PRIBENIXException(ExceptionType.UserSpecifiedNotFound, string.Format(ResourceManager.GetString("Exception_Pattern_UserNotFound", Globals.GetCurrentUserLanguage()), userDomainName));

            return domainUser;
        }

        /// <summary>
        /// Created at type initialization through the private constructor, and Instance() returns
        /// it.
        /// </summary>
        private static volatile UserDomainPresentAreaThemeManager _instance = new UserDomainPresentAreaThemeManager();
    }
}

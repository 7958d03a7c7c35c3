/*
 * Supplies theme and appearance choices for a company user's space, reading them from the user
 * whose domain name is given in the route data or query string. The selected names come from that
 * user's record when themes are enabled and the stored names resolve. Otherwise the present area's
 * defaults are used. Saving writes both names back onto the same domain user. The layout list is
 * built lazily and holds one mode.
 */
using System;
using System.Collections.Generic;
using System.Web.Mvc;

using DalroNia.Common;

namespace DalroNia.Web
{
    /// <summary>
    /// 企业用户空间主题管理器
    /// </summary>
    public class CompanyUserPresentAreaThemeManager : PresentAreaThemeManager
    {
        /// <summary>
        /// Returns the one instance made by the static field initializer; the private constructor
        /// keeps other instances from being created.
        /// </summary>
        public static CompanyUserPresentAreaThemeManager Instance()
        {
            return _instance;
        }

        /// <summary>
        /// Stays null until the first read of LayoutModes fills it.
        /// </summary>
        private IList<string> layoutModes = null;

        private CompanyUserPresentAreaThemeManager()
        {
        }

        public override int PresentAreaID
        {
            get { return PresentAreaIDs.Instance().CompanyUserDomain(); }
        }

        public override string GetSelectedThemeName(ControllerContext controllerContext)
        {
            string themeName = null;
            User domainUser = GetCurrentDomainUser(controllerContext);
            if (PresentArea.EnableThemes)
            {
                // The stored theme is checked first against the user as loaded by
                // GetCurrentDomainUser. The user is then reloaded, passing as the second argument
                // whether the current viewer may manage this space's theme, and the reloaded
                // record supplies the name.
                Theme theme = Themes.GetTheme(PresentAreaID, domainUser.Theme, true, false);
                if (theme != null)
                {
                    domainUser = Users.GetUser(domainUser.UserID, HasThemeManagerPermission(domainUser.UserID, Globals.GetCurrentUser()));
                    if (domainUser != null)
                        themeName = domainUser.Theme;
                }
            }

            // This covers three cases: themes disabled, the stored theme not found, or the reload
            // returning null.
            if (string.IsNullOrEmpty(themeName))
                themeName = PresentArea.DefaultTheme;

            return themeName;
        }

        public override string GetSelectedThemeAppearanceName(ControllerContext controllerContext)
        {
            string themeAppearanceName = null;
            User domainUser = GetCurrentDomainUser(controllerContext);
            if (PresentArea.EnableThemes)
            {
                // The appearance is kept only if Themes.GetThemeAppearance finds it under the
                // user's stored theme. An empty stored appearance skips the lookup and goes
                // straight to the default.
                domainUser = Users.GetUser(domainUser.UserID, HasThemeManagerPermission(domainUser.UserID, Globals.GetCurrentUser()));
                if (domainUser != null)
                {
                    if (!string.IsNullOrEmpty(domainUser.ThemeAppearance))
                    {
                        ThemeAppearance themeAppearance = Themes.GetThemeAppearance(PresentAreaID, domainUser.Theme, domainUser.ThemeAppearance, true, true);
                        if (themeAppearance != null)
                            themeAppearanceName = domainUser.ThemeAppearance;
                    }
                }
            }

            if (string.IsNullOrEmpty(themeAppearanceName))
                themeAppearanceName = PresentArea.DefaultAppearance;

            return themeAppearanceName;
        }

        /// <summary>
        /// No permission check is made here. Whichever user the request's domain name resolves to
        /// is updated.
        /// </summary>
        public override void SavaThemeAndAppearance(ControllerContext controllerContext, string themeName, string themeAppearanceName)
        {
            User domainUser = GetCurrentDomainUser(controllerContext);
            domainUser.Theme = themeName;
            domainUser.ThemeAppearance = themeAppearanceName;
            Users.UpdateThemeAppearance(domainUser);
        }

        /// <summary>
        /// Administrators and content administrators may manage any space; anyone else only their
        /// own. For example, user 42 passes for owner 42 but not for owner 43, and a null user
        /// never passes.
        /// </summary>
        public override bool HasThemeManagerPermission(int ownerID, User user)
        {
            if (user == null)
                return false;
            else if (user.IsAdministrator || user.IsContentAdministrator)
                return true;
            else if (ownerID == user.UserID)
                return true;
            else
                return false;
        }

        public override IList<string> LayoutModes
        {
            get
            {
                if (layoutModes == null)
                    layoutModes = new List<string>() { "13" };

                return layoutModes;
            }
        }

        /// <summary>
        /// 获取当前空间的用户
        /// </summary>
        private User GetCurrentDomainUser(ControllerContext controllerContext)
        {
            // An unknown domain name throws with the localized UserNotFound message, so the
            // getters and the save all fail the same way for a bad name.
            string userDomainName = controllerContext.GetParameterFromRouteDateOrQueryString("userDomainName");
            User domainUser = Users.GetUser(userDomainName, false);
            if (domainUser == null)
                throw new Exception(string.Format(DalroNia.Common.ResourceManager.GetString("Exception_Pattern_UserNotFound", Globals.GetCurrentUserLanguage()), userDomainName));

            return domainUser;
        }

        private static volatile CompanyUserPresentAreaThemeManager _instance = new CompanyUserPresentAreaThemeManager();
    }
}

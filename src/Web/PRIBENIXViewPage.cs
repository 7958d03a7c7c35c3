/*
 * Base view pages that register a present area's stylesheets in the page header and give views the
 * current user, language and localized strings, in a non-generic and a typed-model form with
 * matching bodies. OnLoad runs the base load, adds four site-wide styles at position First, then
 * adds the theme's styles at position Last as chosen through the subclass's ThemeManager. The club
 * pages check site pause, anonymous access, the club's forum group, audit status and enabled state
 * before calling the base OnLoad, so these checks run before any stylesheet is added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;

using DalroNia.Common;
using DalroNia.Configuration;
using DalroNia.Utils;
using DalroNia.Web;


namespace DalroNia.Web
{
    /// <summary>
    /// 空间构建网页基类
    /// </summary>
    public abstract class PRIBENIXViewPage : System.Web.Mvc.ViewPage
    {
        /// <summary>
        /// The subclass picks the present area; every theme lookup below uses its PresentAreaID.
        /// </summary>
        protected abstract PresentAreaThemeManager ThemeManager{get;}

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            //添加自定义样式

            DalroNia.Web.Header.AddStyle(SiteUrls.Instance().TN_CoreCss(), "screen", StyleRelativePosition.First);
            DalroNia.Web.Header.AddStyle(SiteUrls.Instance().TN_ThemeCss(), "screen", StyleRelativePosition.First);
            DalroNia.Web.Header.AddStyle(SiteUrls.Instance().TN_WidgetsCss(), "screen", StyleRelativePosition.First);
            DalroNia.Web.Header.AddStyle(SiteUrls.Instance().CommonCss(), "screen", StyleRelativePosition.First);

            // The names come from the manager for this request and may not resolve.
            // LoadThemeStyleSheets falls back in that case instead of failing.
            this.LoadThemeStyleSheets(ThemeManager.PresentArea.ThemeLocation, ThemeManager.GetSelectedThemeName(this.ViewContext), ThemeManager.GetSelectedThemeAppearanceName(this.ViewContext));

        }

        protected void LoadThemeStyleSheets(string themeLocation, string themeName, string themeAppearanceName)
        {
            // An unknown theme name falls back to the area's first theme. A null list throws, and
            // an empty list makes First throw InvalidOperationException.
            Theme theme = Themes.GetTheme(ThemeManager.PresentAreaID, themeName, true, false);
            if (theme == null)
            {
                IList<Theme> themes = Themes.GetThemes(ThemeManager.PresentAreaID, true, false);
                if (themes == null)
                    throw new Exception(string.Format("{0}下没有任何主题", ThemeManager.ToString()));

                theme = themes.First();
            }

            // For example, themeLocation "/Themes" and directory "Default" give
            // "/Themes/Default/common.css", which is then turned into a full URL on the resource
            // site.
            string commonCssUrl = Globals.GetFullUrlInResourceSite(string.Format("{0}/{1}/common.css", themeLocation, theme.DirectoryName));
            DalroNia.Web.Header.AddStyle(commonCssUrl, "screen", StyleRelativePosition.Last);

            // The default appearance is used when no name is given or the name equals the theme's
            // default appearance name ignoring case, so "blue" matches "Blue".
            bool usingDefaultAppearance = false;
            if (string.IsNullOrEmpty(themeAppearanceName) || themeAppearanceName.Equals(theme.DefaultAppearanceName, StringComparison.InvariantCultureIgnoreCase))
                usingDefaultAppearance = true;

            ThemeAppearance themeAppearance = null;
            if (!usingDefaultAppearance)
            {
                // The lookup uses the requested themeName, not the name of a fallback theme, and a
                // failed lookup also switches to the default appearance.
                themeAppearance = Themes.GetThemeAppearance(ThemeManager.PresentAreaID, themeName, themeAppearanceName, true, false);
                if (themeAppearance == null)
                    usingDefaultAppearance = true;
            }

            if (usingDefaultAppearance)
            {
                // The default appearance supplies both the stylesheet and the header logo.
                string defaultAppearanceCssFileUrl = Globals.GetFullUrlInResourceSite(string.Format("{0}{1}", themeLocation, theme.DefaultAppearance.CssFileNameWithPath));
                DalroNia.Web.Header.AddStyle(defaultAppearanceCssFileUrl, "screen", StyleRelativePosition.Last);
                DalroNia.Web.Header.SetLogoUrl(theme.DefaultAppearance.LogoUrl);
            }
            else if (themeAppearance != null)
            {
                // This branch runs only when a non-default appearance was found. Its stylesheet
                // and logo replace the default's.
                string appearanceCssFileUrl = Globals.GetFullUrlInResourceSite(string.Format("{0}{1}", themeLocation, themeAppearance.CssFileNameWithPath));
                DalroNia.Web.Header.AddStyle(appearanceCssFileUrl, "screen", StyleRelativePosition.Last);
                DalroNia.Web.Header.SetLogoUrl(themeAppearance.LogoUrl);
            }


            //打印样式
            if (theme.EnablePrintCSS)
            {
                // The path is themeLocation directly followed by the requested themeName, then
                // /appearances/{default appearance}/print.css. It is added for print media
                // regardless of which appearance was chosen.
                string printCssUrl = Globals.GetFullUrlInResourceSite(string.Format("{0}{1}/appearances/{2}/print.css", themeLocation, themeName, theme.DefaultAppearanceName));
                DalroNia.Web.Header.AddStyle(printCssUrl, "print", StyleRelativePosition.Last);
            }
        }
        /// <summary>
        /// 当前登录用户
        /// </summary>
        protected User CurrentUser
        {
            // The user is cached per page instance. A null result looks the same as "not cached",
            // so an anonymous visitor is looked up again on every read.
            get
            {
                if (currentUser == null)
                    currentUser = Globals.GetCurrentUser();

                return currentUser;

            }
        }
        /// <summary>
        /// 获取用户语言
        /// </summary>
        protected string CurrentUserLanguage
        {
            get
            {
                // The same caching applies here: an empty language is fetched again on each read.
                if (string.IsNullOrEmpty(currentUserLanguage))
                    currentUserLanguage = Globals.GetCurrentUserLanguage();
                return currentUserLanguage;
            }
        }

        /// <summary>
        /// 获取应用语言（语言化）
        /// </summary>
        public string GetResourceString(string resoursesKey)
        {
            return DalroNia.Common.ResourceManager.GetString(resoursesKey, CurrentUserLanguage);
        }
        /// <summary>
        /// 获取应用语言（语言化）
        /// </summary>
        public string GetResourceString(string resoursesKey, int applicationID)
        {
            // The key, the cached language and applicationID all go to ResourceManager.GetString
            // unchanged.
            return DalroNia.Common.ResourceManager.GetString(resoursesKey, CurrentUserLanguage, applicationID);
        }


        /// <summary>
        /// These lazy caches are filled by CurrentUser and CurrentUserLanguage.
        /// </summary>
        private User currentUser = null;
        private string currentUserLanguage = string.Empty;
    }

    /// <summary>
    /// 群组域名页面
    /// </summary>
    public class ClubDomainViewPage : PRIBENIXViewPage
    {
        protected override PresentAreaThemeManager ThemeManager
        {
            // Club pages take their present area, theme names and layouts from the club theme
            // manager.
            get { return ClubPresentAreaThemeManager.Instance(); }
        }

        protected override void OnLoad(EventArgs e)
        {
            // Site settings are read fresh for each load. A paused site redirects to the pause
            // page before anything else is checked.
            SiteSettings settings = SiteSettingsManager.GetSiteSettings();
            //暂停
            if (settings.IsPause)
            {
                Response.Redirect(SiteUrls.Instance().SitePause(), true);
                Response.End();
            }

            //匿名访问检测
            if (!settings.EnableAnonymousBrowse && !Request.IsAuthenticated)
            {
                // When the site forbids anonymous browsing, unauthenticated visitors are sent to
                // the login page.
                Response.Redirect(SiteUrls.Instance().Login(true), true);
                Response.End();
            }

            string clubDomainName = ViewContext.GetParameterFromRouteDateOrQueryString("clubDomainName");
            // An unknown club skips every club check below, and the page loads normally.
            Club.Club club = DalroNia.Club.Clubs.GetClub(clubDomainName, false);
            if (club != null)
            {
                DalroNia.Forum.ForumSectionGroup group = DalroNia.Forum.ForumSectionGroups.GetGroup(PresentAreaIDs.Instance().ClubDomain(), club.ClubID, false);
                if (group == null)
                {
                    // A club with no forum group in the club domain area is sent to the channel
                    // forum's ShowForumGroup. The group ID there comes from mapping the club ID
                    // through the channel area's owner-to-group dictionary.
                    Response.Redirect(PRIBENIXUrlHelper.Action("ShowForumGroup", "ChannelForum", new System.Web.Routing.RouteValueDictionary() { { "groupID", Forum.OwnerID2GroupIDDictionary.Instance(PresentAreaIDs.Instance().Channel()).GetGroupID(club.ClubID) } }));
                    Response.End();
                }


                // The user is null for anonymous visitors, and both checks below treat null as
                // having no rights.
                User user = Globals.GetCurrentUser();

                //未通过审核
                if (club.AuditingStatus == AuditingStatuses.WaitingAudit)
                {
                    // While a club waits for audit, only content administrators and the club's
                    // managers get through; everyone else gets an AccessDenied exception.
                    if (user == null || (!user.IsContentAdministrator && !Club.ClubMembers.HasClubManagerPermission(club.ClubID, user)))
                        throw new PRIBENIXException(ExceptionTypes.Instance().AccessDenied(), string.Format("群组 {0} 还未通过审核", club.DomainName));
                }

                //禁用
                if (!club.IsEnabled && (user == null || !user.IsContentAdministrator))
                    Response.Redirect(SiteUrls.Instance().Error("群组已禁用不能访问"));

            }
            // Stylesheets are added only after all the checks above have passed.
            base.OnLoad(e);
        }
    }




    /// <summary>
    /// 空间构建网页基类
    /// </summary>
    public abstract class PRIBENIXViewPage<TModel> : System.Web.Mvc.ViewPage<TModel> where TModel : class
    {
        /// <summary>
        /// This has the same role as the non-generic page, but for views with a typed model.
        /// </summary>
        protected abstract PresentAreaThemeManager ThemeManager { get; }
        
        protected override void OnLoad(EventArgs e)
        {
            // The steps mirror PRIBENIXViewPage.OnLoad: base load, four site-wide styles at First,
            // then the theme's styles at Last.
            base.OnLoad(e);

            //添加自定义样式

            DalroNia.Web.Header.AddStyle(SiteUrls.Instance().TN_CoreCss(), "screen", StyleRelativePosition.First);
            DalroNia.Web.Header.AddStyle(SiteUrls.Instance().TN_ThemeCss(), "screen", StyleRelativePosition.First);
            DalroNia.Web.Header.AddStyle(SiteUrls.Instance().TN_WidgetsCss(), "screen", StyleRelativePosition.First);
            DalroNia.Web.Header.AddStyle(SiteUrls.Instance().CommonCss(), "screen", StyleRelativePosition.First);

            this.LoadThemeStyleSheets(ThemeManager.PresentArea.ThemeLocation, ThemeManager.GetSelectedThemeName(this.ViewContext), ThemeManager.GetSelectedThemeAppearanceName(this.ViewContext));

        }

        protected void LoadThemeStyleSheets(string themeLocation, string themeName, string themeAppearanceName)
        {
            // The same fallback applies as in the non-generic page: the first theme of the area,
            // with a throw on a null list.
            Theme theme = Themes.GetTheme(ThemeManager.PresentAreaID, themeName, true, false);
            if (theme == null)
            {
                IList<Theme> themes = Themes.GetThemes(ThemeManager.PresentAreaID, true, false);
                if (themes == null)
                    throw new Exception(string.Format("{0}下没有任何主题", ThemeManager.ToString()));

                theme = themes.First();
            }

            string commonCssUrl = Globals.GetFullUrlInResourceSite(string.Format("{0}/{1}/common.css", themeLocation, theme.DirectoryName));
            DalroNia.Web.Header.AddStyle(commonCssUrl, "screen", StyleRelativePosition.Last);

            bool usingDefaultAppearance = false;
            // An empty name or the theme's default name, compared ignoring case, selects the
            // default appearance.
            if (string.IsNullOrEmpty(themeAppearanceName) || themeAppearanceName.Equals(theme.DefaultAppearanceName, StringComparison.InvariantCultureIgnoreCase))
                usingDefaultAppearance = true;

            ThemeAppearance themeAppearance = null;
            if (!usingDefaultAppearance)
            {
                // The lookup uses the requested themeName, so after a theme fallback it usually
                // fails and the default appearance is used.
                themeAppearance = Themes.GetThemeAppearance(ThemeManager.PresentAreaID, themeName, themeAppearanceName, true, false);
                if (themeAppearance == null)
                    usingDefaultAppearance = true;
            }

            if (usingDefaultAppearance)
            {
                string defaultAppearanceCssFileUrl = Globals.GetFullUrlInResourceSite(string.Format("{0}{1}", themeLocation, theme.DefaultAppearance.CssFileNameWithPath));
                DalroNia.Web.Header.AddStyle(defaultAppearanceCssFileUrl, "screen", StyleRelativePosition.Last);
                DalroNia.Web.Header.SetLogoUrl(theme.DefaultAppearance.LogoUrl);
            }
            else if (themeAppearance != null)
            {
                string appearanceCssFileUrl = Globals.GetFullUrlInResourceSite(string.Format("{0}{1}", themeLocation, themeAppearance.CssFileNameWithPath));
                DalroNia.Web.Header.AddStyle(appearanceCssFileUrl, "screen", StyleRelativePosition.Last);
                DalroNia.Web.Header.SetLogoUrl(themeAppearance.LogoUrl);
            }


            //打印样式
            if (theme.EnablePrintCSS)
            {
                // The print stylesheet path uses the requested themeName and the default
                // appearance name, whatever appearance was chosen.
                string printCssUrl = Globals.GetFullUrlInResourceSite(string.Format("{0}{1}/appearances/{2}/print.css", themeLocation, themeName, theme.DefaultAppearanceName));
                DalroNia.Web.Header.AddStyle(printCssUrl, "print", StyleRelativePosition.Last);
            }
        }
        /// <summary>
        /// 当前登录用户
        /// </summary>
        protected User CurrentUser
        {
            get
            {
                // A null user is not cached and is looked up again on each read.
                if (currentUser == null)
                    currentUser = Globals.GetCurrentUser();

                return currentUser;

            }
        }
        /// <summary>
        /// 获取用户语言
        /// </summary>
        protected string CurrentUserLanguage
        {
            get
            {
                // An empty language is fetched again on each read.
                if (string.IsNullOrEmpty(currentUserLanguage))
                    currentUserLanguage = Globals.GetCurrentUserLanguage();
                return currentUserLanguage;
            }
        }

        /// <summary>
        /// 获取应用语言（语言化）
        /// </summary>
        public string GetResourceString(string resoursesKey)
        {
            return DalroNia.Common.ResourceManager.GetString(resoursesKey, CurrentUserLanguage);
        }
        /// <summary>
        /// 获取应用语言（语言化）
        /// </summary>
        public string GetResourceString(string resoursesKey, int applicationID)
        {
            return DalroNia.Common.ResourceManager.GetString(resoursesKey, CurrentUserLanguage, applicationID);
        }


        /// <summary>
        /// These lazy caches are filled by CurrentUser and CurrentUserLanguage.
        /// </summary>
        private User currentUser = null;
        private string currentUserLanguage = string.Empty;
    }

    /// <summary>
    /// 群组域名页面
    /// </summary>
    public class ClubDomainViewPage<TModel> : PRIBENIXViewPage<TModel> where TModel : class
    {
        protected override PresentAreaThemeManager ThemeManager
        {
            get { return ClubPresentAreaThemeManager.Instance(); }
        }

        protected override void OnLoad(EventArgs e)
        {
            // The checks are chained with else branches, so base.OnLoad runs only when the site is
            // not paused and access is allowed.
            SiteSettings settings = SiteSettingsManager.GetSiteSettings();
            //暂停
            if (settings.IsPause)
            {
                Response.Redirect(SiteUrls.Instance().SitePause(), true);
            }
            //匿名访问检测
            else if (!settings.EnableAnonymousBrowse && !Request.IsAuthenticated)
            {
                Response.Redirect(SiteUrls.Instance().Login(true), true);
            }
            else
            {
                // The club is found by the domain name in the route data or query string; a
                // missing club skips the club checks.
                string clubDomainName = this.ViewContext.GetParameterFromRouteDateOrQueryString("clubDomainName");
                Club.Club club = DalroNia.Club.Clubs.GetClub(clubDomainName, false);
                if (club != null)
                {
                    DalroNia.Forum.ForumSectionGroup group = DalroNia.Forum.ForumSectionGroups.GetGroup(PresentAreaIDs.Instance().ClubDomain(), club.ClubID, false);
                    if (group == null)
                    {
                        // A club without a forum group is redirected to the channel forum group
                        // mapped from its club ID.
                        Response.Redirect(PRIBENIXUrlHelper.Action("ShowForumGroup", "ChannelForum", new System.Web.Routing.RouteValueDictionary() { { "groupID", Forum.OwnerID2GroupIDDictionary.Instance(PresentAreaIDs.Instance().Channel()).GetGroupID(club.ClubID) } }));
                        Response.End();
                    }


                    User user = Globals.GetCurrentUser();

                    //未通过审核
                    if (club.AuditingStatus == AuditingStatuses.WaitingAudit)
                    {
                        // A club awaiting audit is open only to content administrators and the
                        // club's managers.
                        if (user == null || (!user.IsContentAdministrator && !Club.ClubMembers.HasClubManagerPermission(club.ClubID, user)))
                            throw new PRIBENIXException(ExceptionTypes.Instance().AccessDenied(), string.Format("群组 {0} 还未通过审核", club.DomainName));
                    }

                    //禁用
                    if (!club.IsEnabled && (user == null || !user.IsContentAdministrator))
                        Response.Redirect(SiteUrls.Instance().Error("群组已禁用不能访问"));

                }
                // Stylesheets load only on the branch that passed the pause and login checks.
                base.OnLoad(e);
            }
        }
    }
}

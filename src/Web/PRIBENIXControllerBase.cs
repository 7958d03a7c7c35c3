/*
 * Base controller holding the theme category used to find views, a lazily loaded current user and
 * language, localized resource lookup in that language, and page titles written both to ViewData
 * and to Header.
 */
using System.Linq;
using System.Web.Mvc;

using DalroNia.Common;

namespace DalroNia.Web
{
    /// <summary>
    /// 平台控制器基类：视图名相对于主题（如"Pages/Bookmarks/Home.aspx"），由 ThemeViewEngine 按 ThemeCategory 查找
    /// </summary>
    public abstract class PRIBENIXControllerBase : Controller
    {
        private User currentUser = null;
        private string currentUserLanguage = null;

        /// <summary>
        /// 视图所属的主题类别
        /// </summary>
        public ThemeCategories ThemeCategory { get; set; }

        /// <summary>
        /// 当前登录用户，未登录时为匿名用户（IsAnonymous）
        /// </summary>
        protected User CurrentUser
        {
            get
            {
                if (currentUser == null)
                    currentUser = Globals.GetCurrentUser() ?? Users.GetAnonymousUser();
                return currentUser;
            }
        }

        /// <summary>
        /// 当前用户的语言
        /// </summary>
        protected string CurrentUserLanguage
        {
            get
            {
                // Cached only once non-empty; an empty language is fetched again on the next read.
                if (string.IsNullOrEmpty(currentUserLanguage))
                    currentUserLanguage = Globals.GetCurrentUserLanguage();
                return currentUserLanguage;
            }
        }

        /// <summary>
        /// 获取当前用户语言的资源字符串
        /// </summary>
        protected string GetResourceString(string resourceKey)
        {
            return ResourceManager.GetString(resourceKey, CurrentUserLanguage);
        }

        /// <summary>
        /// 获取应用程序在当前用户语言下的资源字符串
        /// </summary>
        protected string GetResourceString(string resourceKey, int applicationID)
        {
            return ResourceManager.GetString(resourceKey, CurrentUserLanguage, applicationID);
        }

        /// <summary>
        /// 设置页面标题（标题 - 站点名称）
        /// </summary>
        protected void SetPageTitle(string title)
        {
            SetBrowserTitle(title, Globals.SiteName);
        }

        /// <summary>
        /// 以分隔符连接各部分（空的部分略过）作为浏览器标题：写入 ViewData["PageTitle"] 和页头
        /// </summary>
        internal void SetBrowserTitle(params string[] titleParts)
        {
            // Null or empty parts are dropped before joining: with separator " - ", ("Home", "",
            // "Site") gives "Home - Site".
            string title = string.Join(Globals.BrowserTitleSeparator, titleParts.Where(part => !string.IsNullOrEmpty(part)).ToArray());
            // Stored in both places so MVC views can read ViewData and WebForms pages get it
            // through Header.
            ViewData["PageTitle"] = title;
            Header.AddTitle(title);
        }
    }
}

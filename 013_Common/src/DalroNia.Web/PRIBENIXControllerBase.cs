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

        /// <summary>
        /// 视图所属的主题类别
        /// </summary>
        public ThemeCategories ThemeCategory { get; set; }

        /// <summary>
        /// 当前登录用户，未登录时为null
        /// </summary>
        protected User CurrentUser
        {
            get
            {
                if (currentUser == null)
                    currentUser = Globals.GetCurrentUser();
                return currentUser;
            }
        }

        /// <summary>
        /// 设置页面标题（视图从 ViewData["PageTitle"] 读取）
        /// </summary>
        protected void SetPageTitle(string title)
        {
            ViewData["PageTitle"] = string.IsNullOrEmpty(title) ? Globals.SiteName : title + Globals.BrowserTitleSeparator + Globals.SiteName;
        }
    }
}

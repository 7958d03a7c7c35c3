/*
 * Serves the management home page and the administrator login form, and handles the login post.
 * Credentials are checked by Users, only content administrators get a forms authentication cookie,
 * and any failure shows the form again with a message.
 */
using System.Web.Mvc;
using System.Web.Security;

using DalroNia.Configuration;
using DalroNia.Web;

namespace DalroNia.Common.Controllers
{
    /// <summary>
    /// 后台管理：管理员登录（~/Manage/Manage.aspx/ManageLogin）与后台首页（~/Manage/Default.aspx）
    /// </summary>
    public class ManageController : ManageControllerBase
    {
        /// <summary>
        /// 后台首页
        /// </summary>
        [ManageAuthorize]
        public ActionResult Home()
        {
            SetPageTitle(ResourceManager.GetString("Title_ManageHome", Globals.GetCurrentUserLanguage()));
            return View("Pages/Home.aspx", CurrentUser);
        }

        /// <summary>
        /// 管理员登录
        /// </summary>
        [AcceptVerbs(HttpVerbs.Get)]
        public ActionResult ManageLogin(string returnUrl)
        {
            SetPageTitle(ResourceManager.GetString("Title_ManageLogin", Globals.GetCurrentUserLanguage()));
            ViewData["ReturnUrl"] = returnUrl;
            return View("Pages/ManageLogin.aspx");
        }

        /// <summary>
        /// 验证管理员的用户名和密码，成功后返回原地址
        /// </summary>
        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult ManageLogin(string userName, string password, string returnUrl)
        {
            if (Users.ValidUser(userName, password) == LoginUserStatuses.Successful)
            {
                User user = Users.GetUser(userName, false);
                if (user.IsContentAdministrator)
                {
                    // The false argument makes this a session cookie that is not kept after the
                    // browser closes.
                    FormsAuthentication.SetAuthCookie(user.UserName, false);
                    // Only local return URLs are followed, so the login cannot send the user to
                    // another site; otherwise the manage home is used.
                    if (!string.IsNullOrEmpty(returnUrl) && Url.IsLocalUrl(returnUrl))
                        return Redirect(returnUrl);
                    return Redirect(SiteUrls.Instance().ManageHome());
                }
            }
            // Wrong credentials and non-administrator accounts get the same message; calling the
            // GET overload sets the page title and return URL again.
            ViewData["Message"] = ResourceManager.GetString("Message_LoginFailed", Globals.GetCurrentUserLanguage());
            return ManageLogin(returnUrl);
        }
    }
}

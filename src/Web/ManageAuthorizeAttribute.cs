/*
 * Authorization filter that lets only content administrators through; anyone else, signed in or
 * not, gets a redirect to the management login page.
 */
using System;
using System.Web.Mvc;

using DalroNia.Common;
using DalroNia.Configuration;

namespace DalroNia.Web
{
    /// <summary>
    /// 后台管理授权：只允许管理员访问，否则转到后台登录页（登录后返回原地址）
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, Inherited = true, AllowMultiple = false)]
    public class ManageAuthorizeAttribute : FilterAttribute, IAuthorizationFilter
    {
        public void OnAuthorization(AuthorizationContext filterContext)
        {
            if (filterContext == null)
                throw new ArgumentNullException("filterContext");

            User currentUser = Globals.GetCurrentUser();
            // Setting Result makes MVC return the redirect instead of running the action.
            if (currentUser == null || !currentUser.IsContentAdministrator)
                filterContext.Result = new RedirectResult(SiteUrls.Instance().ManageLogin());
        }
    }
}

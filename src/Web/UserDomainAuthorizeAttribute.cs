/*
 * Runs as an MVC authorization filter in three steps: it looks up the space owner from the route
 * or query, handles anonymous visitors, and then checks logged-in ones. Failures throw
 * PRIBENIXException instead of setting a result; the only result set is the login redirect.
 */
using System;
using System.Web.Mvc;

using DalroNia.Common;
using DalroNia.Configuration;

namespace DalroNia.Web
{
    /// <summary>
    /// 个人空间授权：空间主人必须存在；RequireOwnerOrAdministrator 为true时只允许空间主人和管理员访问（匿名用户转到登录页）
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, Inherited = true, AllowMultiple = false)]
    public class UserDomainAuthorizeAttribute : FilterAttribute, IAuthorizationFilter
    {
        /// <summary>
        /// 是否只允许空间主人和管理员访问
        /// </summary>
        public bool RequireOwnerOrAdministrator { get; set; }

        public void OnAuthorization(AuthorizationContext filterContext)
        {
            if (filterContext == null)
                throw new ArgumentNullException("filterContext");

            string userDomainName = filterContext.GetParameterFromRouteDateOrQueryString("userDomainName");
            User domainUser = Users.GetUser(userDomainName);
            // A missing owner throws before the visitor is examined, so even a visitor who would
            // be allowed gets UserSpecifiedNotFound.
            if (domainUser == null)
                throw new PRIBENIXException(ExceptionType.UserSpecifiedNotFound, string.Format(ResourceManager.GetString("Exception_Pattern_UserNotFound", Globals.GetCurrentUserLanguage()), userDomainName));

            User currentUser = Globals.GetCurrentUser();
            if (currentUser == null)
            {
                //需要主人身份或站点不允许匿名浏览时，先登录
                if (RequireOwnerOrAdministrator || !SiteSettingsManager.GetSiteSettings().EnableAnonymousBrowse)
                    filterContext.Result = new RedirectResult(SiteUrls.Instance().Login(true));
                // Anonymous visitors who are not redirected pass with no further checks.
                return;
            }

            // With RequireOwnerOrAdministrator false, any logged-in user passes. Otherwise a
            // visitor who is neither the owner nor a content administrator gets an exception, not
            // a redirect.
            if (RequireOwnerOrAdministrator && currentUser.UserID != domainUser.UserID && !currentUser.IsContentAdministrator)
                throw new PRIBENIXException(ExceptionType.NoPermission);
        }
    }
}

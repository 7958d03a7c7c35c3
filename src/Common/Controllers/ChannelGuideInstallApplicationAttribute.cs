/*
 * Authorization filter that keeps users out of an application's pages until it is enabled and, for
 * signed-in users, installed in their own domain. OnAuthorization checks its argument and hands
 * off to GuideInstallApplication. That method assigns filterContext.Result a redirect instead of
 * throwing, and MVC only stops the action when a Result is set. Anonymous visitors get only the
 * enabled check. Signed-in users get the enabled check unless they are content administrators,
 * then an install check that depends on their user type.
 */
using DalroNia.Utils;
using DalroNia.Common;
using DalroNia.Web;
using System;
using System.Web.Mvc;
using System.Web.Routing;

namespace DalroNia.Common.Controllers
{
    /// <summary>
    /// 安装站点应用程序
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, Inherited = true, AllowMultiple = true)]
    public class ChannelGuideInstallApplicationAttribute : FilterAttribute, IAuthorizationFilter
    {
        /// <summary>
        /// Backing field for ApplicationID. The enabled checks read the property and the install
        /// checks read this field; both hold the same value.
        /// </summary>
        private int applicationID;

        /// <summary>
        /// 获取或设置应用程序ID
        /// </summary>
        public int ApplicationID
        {
            get { return applicationID; }
            set { applicationID = value; }
        }

        /// <summary>
        /// 执行过滤器的工作。
        /// </summary>
        /// <param name="filterContext"></param>
        public void OnAuthorization(AuthorizationContext filterContext)
        {
            if (filterContext == null)
            {
                throw new ArgumentNullException("filterContext");
            }

            GuideInstallApplication(filterContext);
        }

        /// <summary>
        /// 引导用户启用或安装应用
        /// </summary>
        /// <param name="filterContext"></param>
        private void GuideInstallApplication(AuthorizationContext filterContext)
        {
            // Child actions are skipped, so partial actions rendered inside a page never replace
            // its result with a redirect.
            if (filterContext.IsChildAction)
                return;

            if (filterContext.HttpContext.Request.IsAuthenticated)
            {
                User currentUser = Globals.GetCurrentUser();
                if (currentUser == null)
                    return;

                //超级管理员拥有所有应用权限
                if (!currentUser.IsContentAdministrator)
                {
                    if (!Applications.IsEnabled(ApplicationID))
                    {
                        filterContext.Result = new RedirectResult(SiteUrls.Instance().Error(ResourceManager.GetString("Title_ApplicationNotEnabled", Globals.GetCurrentUserLanguage())));
                        return;
                    }
                }

                //判断是否安装
                if (currentUser.UserType == UserTypes.Person
                    && Applications.IsInstalled(PresentAreaIDs.Instance().UserDomain(), currentUser.UserID, applicationID))
                    return;
                else if (currentUser.UserType == UserTypes.Company
                    && Applications.IsInstalled(PresentAreaIDs.Instance().CompanyUserDomain(), currentUser.UserID, applicationID))
                    return;

                // Reached only when no install check matched, including users whose type is
                // neither Person nor Company. They are sent to their domain's application list
                // with tipInstall=true.
                filterContext.Result = new RedirectResult(PRIBENIXUrlHelper.Action("ListApplications", "UserDomainSettings", new RouteValueDictionary() { { "userDomainName", currentUser.UserName }, { "tipInstall", true } }));
            }
            else
            {
                if (!Applications.IsEnabled(ApplicationID))
                    filterContext.Result = new RedirectResult(SiteUrls.Instance().Error(ResourceManager.GetString("Title_ApplicationNotEnabled", Globals.GetCurrentUserLanguage())));
            }
        }
    }
}

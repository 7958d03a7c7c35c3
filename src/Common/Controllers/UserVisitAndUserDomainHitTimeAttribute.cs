/*
 * After a personal space action finishes, records a visit for the owner named by the
 * userDomainName value from GetParameterFromRouteDateOrQueryString, with the signed-in visitor's
 * ID or 0.
 */
using System;
using System.Web.Mvc;

using DalroNia.Web;

namespace DalroNia.Common.Controllers
{
    /// <summary>
    /// 记录个人空间的访问：空间的点击数加一，登录用户（不是空间主人时）记入空间的最近访客
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, Inherited = true, AllowMultiple = false)]
    public class UserVisitAndUserDomainHitTimeAttribute : ActionFilterAttribute
    {
        public override void OnActionExecuted(ActionExecutedContext filterContext)
        {
            // Child actions and actions that threw are skipped, so partial renders don't count
            // twice and a failed owner lookup records nothing.
            if (filterContext.IsChildAction || filterContext.Exception != null)
                return;

            User domainUser = Users.GetUser(filterContext.GetParameterFromRouteDateOrQueryString("userDomainName"));
            if (domainUser == null)
                return;

            User visitor = Globals.GetCurrentUser();
            // Anonymous visitors are recorded with user ID 0.
            UserDataProvider.Instance().CreateUserVisit(domainUser.UserID, visitor == null ? 0 : visitor.UserID);
        }
    }
}

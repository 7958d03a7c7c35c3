/*
 * Renders the personal space home page: the owner is looked up from the userDomainName route value
 * and passed as the view model, and the visit filter on Home records the hit after the action
 * runs.
 */
using System.Web.Mvc;

using DalroNia.Web;

namespace DalroNia.Common.Controllers
{
    /// <summary>
    /// 个人空间首页（~/u/{userDomainName}，SiteUrls.UserDomainHome 与 UserProfile 指向这里）
    /// </summary>
    public class UserDomainController : UserDomainControllerBase
    {
        /// <summary>
        /// 个人空间首页；空间主人不存在时 GetCurrentDomainUser 抛出 UserSpecifiedNotFound，转到错误页
        /// </summary>
        [UserVisitAndUserDomainHitTime]
        public ActionResult Home(string userDomainName)
        {
            User domainUser = GetCurrentDomainUser(userDomainName);
            SetPageTitle(userDomainName, GetResourceString("Title_UserDomainHome"));
            return View("Pages/Home.aspx", domainUser);
        }
    }
}

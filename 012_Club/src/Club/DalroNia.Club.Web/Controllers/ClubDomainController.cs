using System.Web.Mvc;

using DalroNia.Common;
using DalroNia.Common.Controllers;
using DalroNia.Web;

namespace DalroNia.Club.Controllers
{
    /// <summary>
    /// 群组空间首页（~/c/{clubDomainName}，SiteUrls.ClubDomainHome 与各应用的面包屑指向这里）
    /// </summary>
    public class ClubDomainController : ClubDomainControllerBase
    {
        /// <summary>
        /// 群组空间首页：群组及其成员；群组不存在时 GetCurrentClub 抛出 ItemNotExists，转到错误页
        /// </summary>
        [ClubMemberVisitAndClubDomainHitTime]
        public ActionResult Home(string clubDomainName)
        {
            Club club = GetCurrentClub(clubDomainName);
            SetPageTitle(GetResourceString("Title_ClubDomainHome"), clubDomainName);
            ViewData["Members"] = ClubMembers.GetMembers(club.ClubID, ClubMemberStatuses.IsApproved, null, 20, 1);
            return View("Pages/Home.aspx", club);
        }
    }
}

/*
 * MVC actions for a club's home page: one renders the page by domain name after the ViewClub
 * check, the other resolves a club ID and redirects to the domain-name URL.
 */
using System.Web.Mvc;

using DalroNia.Common;
using DalroNia.Common.Controllers;
using DalroNia.Configuration;
using DalroNia.Web;

namespace DalroNia.Club.Controllers
{
    /// <summary>
    /// 群组空间首页（~/c/{clubDomainName}，SiteUrls.ClubDomainHome 与各应用的面包屑指向这里）
    /// </summary>
    public class ClubDomainController : ClubDomainControllerBase
    {
        /// <summary>
        /// 群组空间首页：群组及其成员；群组不存在时 GetCurrentClub 抛出 ItemNotExists，转到错误页；
        /// 不公开的群组只有成员能浏览（ClubPermission）
        /// </summary>
        [ClubMemberVisitAndClubDomainHitTime]
        public ActionResult Home(string clubDomainName)
        {
            Club club = GetCurrentClub(clubDomainName);
            // AccessCheck returns false only after redirecting an anonymous visitor to login, so
            // the empty result just ends the response; refusals for signed-in users arrive as
            // exceptions.
            if (!ClubPermission.AccessCheck(club, CurrentUser, PermissionItemKeys.Instance().ViewClub(), HttpContext, SiteUrls.Instance().Login(true)))
                return new EmptyResult();
            SetPageTitle(GetResourceString("Title_ClubDomainHome"), clubDomainName);
            // Shows the first page of 20 approved members of any role.
            ViewData["Members"] = ClubMembers.GetMembers(club.ClubID, ClubMemberStatuses.IsApproved, null, 20, 1);
            return View("Pages/Home.aspx", club);
        }

        /// <summary>
        /// 按群组ID访问群组空间（SiteUrls.ClubDomainHome(int)，如邀请邮件中的链接）：转到 ~/c/{clubDomainName}
        /// </summary>
        public ActionResult ShowClubWithClubID(int clubID)
        {
            Club club = Clubs.GetClub(clubID, true);
            if (club == null)
                throw new PRIBENIXException(ExceptionType.ItemNotExists, string.Format(GetResourceString("Exception_Pattern_ClubNotFound"), clubID));
            // Redirects to the domain-name URL so the page is served by Home under its ~/c/
            // address.
            return Redirect(DalroNia.Configuration.SiteUrls.Instance().ClubDomainHome(club.DomainName));
        }
    }
}

/*
 * After a club page action, records a visit to the club named by the clubDomainName route or query
 * value through ClubDataProvider.CreateClubVisit.
 */
using System;
using System.Web.Mvc;

using DalroNia.Club;
using DalroNia.Web;

namespace DalroNia.Common.Controllers
{
    /// <summary>
    /// 记录群组空间的访问：群组的访问次数加一，登录的成员记下最后访问时间
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, Inherited = true, AllowMultiple = false)]
    public class ClubMemberVisitAndClubDomainHitTimeAttribute : ActionFilterAttribute
    {
        public override void OnActionExecuted(ActionExecutedContext filterContext)
        {
            // Child actions and actions that ended with an exception record nothing.
            if (filterContext.IsChildAction || filterContext.Exception != null)
                return;

            DalroNia.Club.Club club = Clubs.GetClub(filterContext.GetParameterFromRouteDateOrQueryString("clubDomainName"), true);
            if (club == null)
                return;

            User visitor = Globals.GetCurrentUser();
            // Anonymous visitors are recorded with user ID 0.
            ClubDataProvider.Instance().CreateClubVisit(club.ClubID, visitor == null ? 0 : visitor.UserID);
        }
    }
}

/*
 * Serves the file application's pages inside a club domain: a home page of recommended files,
 * partial controls for site-wide files, one member's recommendations and a block for the club
 * home, and pages for removing recommendations. Most actions resolve the club from the domain name
 * with GetCurrentClub and query FileClubCommendManager.GetCommendedThreads with a
 * ClubApplicationCommendQuery scoped to that club's ID. Home and the three manage actions run
 * ClubPermission.AccessCheck first, passing the login URL, and return an empty result when it
 * fails. DeleteCommendFileItems finishes by calling Control_ManageCommendedFiles, so the response
 * to a delete is the refreshed management list.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using DalroNia.Common;
using DalroNia.Common.Controllers;
using ClubApp = DalroNia.Club;
using DalroNia.Configuration;
using DalroNia.Club;
using DalroNia.Web;
using DalroNia.Utils;
using DalroNia.File;

namespace DalroNia.File.Controllers
{
    public class ClubFileController : ClubDomainControllerBase
    {
        [AcceptVerbs(HttpVerbs.Get)]
        [DalroNia.Common.Controllers.ClubMemberVisitAndClubDomainHitTime()]
        public ActionResult Home(string clubDomainName, int? pageIndex)
        {
            SetPageTitle("文件首页", clubDomainName);
            Club.Club club = GetCurrentClub(clubDomainName);
            // Viewing needs the ViewClub permission; on failure nothing else on the page is built.
            if (!(ClubPermission.AccessCheck(club, CurrentUser, PermissionItemKeys.Instance().ViewClub(), HttpContext, SiteUrls.Instance().Login(true))))
                return new EmptyResult();
            // The menu label is the club's own display name for the file application, falling back
            // to the shared "ClubDomainMenu_File" resource when the club left it blank.
            string clubBarMenuText = ClubApplicationSettingss.GetClubApplicationSetting(club.ClubID, ApplicationIDs.Instance().File()).DisplayNameInClubDomain;
            if (string.IsNullOrEmpty(clubBarMenuText))
                clubBarMenuText = DalroNia.Common.ResourceManager.GetString("ClubDomainMenu_File");
            // The breadcrumb trail runs site, club home, then this file home, in the order added.
            BreadCrumb.AddBreadCrumbItem(SiteSettingsManager.GetSiteSettings().SiteName, SiteUrls.Instance().Home());
            BreadCrumb.AddBreadCrumbItem(club.ClubName, Url.Action("Home", "ClubDomain", new { clubDomainName = clubDomainName }));
            BreadCrumb.AddBreadCrumbItem(clubBarMenuText, Url.Action("Home", "ClubFile", new { clubDomainName = clubDomainName }));
            // Only recommendations with Allowed auditing status in this club are listed, ten per
            // page.
            ClubApplicationCommendQuery query = new ClubApplicationCommendQuery();
            query.AuditingStatus = AuditingStatuses.Allowed;
            query.ClubID = club.ClubID;
            // A missing, zero or negative page index shows page 1; e.g. pageIndex -3 becomes 1,
            // while pageIndex 4 asks for the fourth page of ten.
            if (pageIndex.HasValue && pageIndex.Value > 0)
                query.PageIndex = pageIndex.Value;
            else
                query.PageIndex = 1;
            query.PageSize = 10;
            var result = FileClubCommendManager.Instance().GetCommendedThreads(query, true);
            return View("Pages/Files/Home.aspx", result);
        }

        [AcceptVerbs(HttpVerbs.Get)]
        public ActionResult Control_SiteFiles(FileThreadsSortBy sortBy, int pageSize)
        {
            // Lists file threads from the whole site rather than this club, in descending order of
            // the chosen sort key; pageSize is passed through with paging turned off, and only the
            // Records collection reaches the view.
            FileThreadQuery query = new FileThreadQuery();
            query.EnablePaging = false;
            query.PageSize = pageSize;
            query.SortBy = sortBy;
            query.SortOrder = SortOrder.Descending;
            var posts = FileThreads.GetThreads(query);

            return PartialView("Controls/Files/SiteFiles.ascx", posts.Records);
        }

        [AcceptVerbs(HttpVerbs.Get)]
        public ActionResult Control_MyCommendedFiles(int userID, string clubDomainName)
        {
            Club.Club club = GetCurrentClub(clubDomainName);
            // Selects allowed recommendations made by userID in this club; no paging fields are
            // set on this query.
            ClubApplicationCommendQuery query = new ClubApplicationCommendQuery();
            query.AuditingStatus = AuditingStatuses.Allowed;
            query.CommenderUserID = userID;
            query.ClubID = club.ClubID;
            var commends = FileClubCommendManager.Instance().GetCommendedThreads(query, true);
            List<FileThread> files = new List<FileThread>();
            // Each recommendation is looked up as its full FileThread by ThreadID; null
            // recommendations and lookups that return null are skipped, so the list can be shorter
            // than commends.Records.
            foreach (var v in commends.Records)
            {
                if (v != null)
                {
                    FileThread t = FileThreads.GetThread(v.ThreadID);
                    if (t != null)
                    {
                        files.Add(t);
                    }
                }
            }
            return PartialView("Controls/Files/MyCommendedFiles.ascx", files);
        }

        [AcceptVerbs(HttpVerbs.Get)]
        public ActionResult Control_ListFilesBlock(string clubDomainName, int? pageSize)
        {

            Club.Club club = GetCurrentClub(clubDomainName);
            // No auditing status is set here, unlike Home, and the page is fixed at 1, so the
            // block shows the most recently created recommendations.
            ClubApplicationCommendQuery query = new ClubApplicationCommendQuery();
            query.ClubID = club.ClubID;
            query.EnablePaging = true;
            query.PageIndex = 1;
            // A missing or non-positive pageSize falls back to 10.
            if (pageSize.HasValue && pageSize.Value > 0)
                query.PageSize = pageSize.Value;
            else
                query.PageSize = 10;
            query.SortBy = ClubApplicationCommendSortBy.CreateDate;
            query.SortOrder = SortOrder.Descending;
            var commends = FileClubCommendManager.Instance().GetCommendedThreads(query, true);
            // The block is shown only when the file application is enabled site-wide and the
            // club's setting asks to display it in its domain; the view reads isShow and
            // totalRecords from ViewData.
            bool isShow = false;//默认是文件不显示
            if (Applications.IsEnabled(ApplicationIDs.Instance().File()) && ClubApplicationSettingss.GetClubApplicationSetting(club.ClubID, ApplicationIDs.Instance().File()).DisplayInClubDomain)
                isShow = true;
            ViewData["isShow"] = isShow;
            ViewData["totalRecords"] = commends.TotalRecords;

            return PartialView("Controls/Files/ListFilesBlock.ascx", commends.Records);
        }

        [AcceptVerbs(HttpVerbs.Get)]
        public ActionResult ManageCommendedFiles(string clubDomainName)
        {
            SetPageTitle("管理推荐文件", clubDomainName);
            Club.Club club = GetCurrentClub(clubDomainName);
            // Managing recommendations needs ManageCommendedItemOfClub rather than ViewClub.
            if (!(ClubPermission.AccessCheck(club, CurrentUser, PermissionItemKeys.Instance().ManageCommendedItemOfClub(), HttpContext, SiteUrls.Instance().Login(true))))
                return new EmptyResult();
            BreadCrumb.AddBreadCrumbItem(SiteSettingsManager.GetSiteSettings().SiteName, SiteUrls.Instance().Home());
            BreadCrumb.AddBreadCrumbItem(club.ClubName, Url.Action("Home", "ClubDomain", new { clubDomainName = clubDomainName }));
            BreadCrumb.AddBreadCrumbItem("管理", Url.Action("Home", "ClubManage", new { clubDomainName = clubDomainName }));
            BreadCrumb.AddBreadCrumbItem("管理推荐文件", Url.Action("ManageCommendedFiles", "ClubFile", new { clubDomainName = clubDomainName }));

            // No model is passed to this page.
            return View("Pages/Manage/ManageCommendedFiles.aspx");
        }

        [AcceptVerbs(HttpVerbs.Get)]
        public ActionResult Control_ManageCommendedFiles(string clubDomainName)
        {
            Club.Club club = GetCurrentClub(clubDomainName);
            // The permission is checked here as well because this action has its own URL and can
            // be requested apart from the page.
            if (!(ClubPermission.AccessCheck(club, CurrentUser, PermissionItemKeys.Instance().ManageCommendedItemOfClub(), HttpContext, SiteUrls.Instance().Login(true))))
                return new EmptyResult();
            ClubApplicationCommendQuery query = new ClubApplicationCommendQuery();
            query.AuditingStatus = AuditingStatuses.Allowed;
            query.ClubID = club.ClubID;
            var result = FileClubCommendManager.Instance().GetCommendedThreads(query, true);
            return View("Controls/Manage/ManageCommendedFiles.ascx", result);
        }

        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult DeleteCommendFileItems(string clubDomainName)
        {
            Club.Club club = GetCurrentClub(clubDomainName);
            if (!(ClubPermission.AccessCheck(club, CurrentUser, PermissionItemKeys.Instance().ManageCommendedItemOfClub(), HttpContext, SiteUrls.Instance().Login(true))))
                return new EmptyResult();
            // The checkbox group arrives as a comma-separated id list; e.g. "12,15," splits into
            // "12", "15" and an empty entry, which the check below skips.
            string commendItemIDs = Request.Form.Get<string>("commendItemsCheckBoxGroup", string.Empty);
            if (!string.IsNullOrEmpty(commendItemIDs))
            {
                string[] commendIds = commendItemIDs.Split(',');
                foreach (string commendId in commendIds)
                {
                    if (!string.IsNullOrEmpty(commendId))
                    {
                        ClubApplicationCommend commend = FileClubCommendManager.Instance().GetCommendedThread(Convert.ToInt32(commendId));
                        // A recommendation is deleted only when it exists and belongs to the
                        // current club, so ids from another club are silently ignored.
                        if (commend != null && commend.ClubID == club.ClubID)
                            FileClubCommendManager.Instance().OperateThreadToClub(commend, DataProviderAction.Delete);
                    }
                }
            }
            // Re-runs the permission check and renders the updated list as the response.
            return Control_ManageCommendedFiles(clubDomainName);
        }
    }
}

/*
 * Serves a club's blog area. The full-page actions (Home and ManageCommendedBlogThreads) resolve
 * the club, check permission, build a breadcrumb trail and render an .aspx page. The Control_
 * actions return fragments listing site-wide blog threads or this club's commend records, which
 * are loaded through BlogThreadClubCommendManager with a ClubApplicationCommendQuery scoped to the
 * club's ClubID. The delete action removes the checked commend records and then re-runs
 * Control_ManageCommendedBlogThreads, so the caller gets the refreshed management list back.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using DalroNia.Common;
using DalroNia.Common.Controllers;
using DalroNia.Utils;
using DalroNia.Web;
using DalroNia.Club;
using DalroNia.Application;
using DalroNia.Configuration;
namespace DalroNia.Blog.Controllers
{
    /// <summary>
    /// GetCurrentClub, CurrentUser, SetPageTitle and BreadCrumb are used here without
    /// qualification, so they come from ClubDomainControllerBase or a class above it.
    /// </summary>
    public class ClubBlogController : ClubDomainControllerBase
    {
        /// <summary>
        /// 博客，论坛，日志的帖子分类下所有帖子页面
        /// </summary>
        /// <param name="clubDomainName"></param>
        /// <returns></returns>
        [AcceptVerbs(HttpVerbs.Get)]
        [ClubMemberVisitAndClubDomainHitTime]
        public ActionResult Home(string clubDomainName)
        {
            Club.Club club = GetCurrentClub(clubDomainName);
            // If the current user lacks the view-club permission, the action returns an empty
            // result instead of the page. The check is given HttpContext and a login URL.
            if (!ClubPermission.AccessCheck(club, CurrentUser, PermissionItemKeys.Instance().ViewClub(), HttpContext, SiteUrls.Instance().Login(true)))
                return new EmptyResult();

            SetPageTitle("博客首页", clubDomainName);
            // The blog menu label comes from the club's own setting for the blog application.
            string menuName = DalroNia.Club.ClubApplicationSettingss.GetClubApplicationSetting(club.ClubID, ApplicationIDs.Instance().Blog()).DisplayNameInClubDomain;

            // When the club has not set a label, the shared resource string is used instead.
            if (string.IsNullOrEmpty(menuName))
                menuName = ResourceManager.GetString("ClubDomainMenu_Blog");

            //前台
            BreadCrumb.AddBreadCrumbItem(SiteSettingsManager.GetSiteSettings().SiteName, SiteUrls.Instance().Home());
            // The breadcrumb builds up in this order: site name, then the club's home, then the
            // blog menu. Each club link carries clubDomainName so it stays inside the same club
            // domain.
            BreadCrumb.AddBreadCrumbItem(club.ClubName, Url.Action("Home", "ClubDomain", new { clubDomainName = clubDomainName }));
            BreadCrumb.AddBreadCrumbItem(menuName, Url.Action("Home", "ClubBlog", new { clubDomainName = clubDomainName }));

            return View("Pages/Blogs/Home.aspx");
        }

        /// <summary>
        /// 管理推荐博客页面
        /// </summary>
        /// <param name="clubDomainName"></param>
        /// <returns></returns>
        [AcceptVerbs(HttpVerbs.Get)]
        public ActionResult ManageCommendedBlogThreads(string clubDomainName)
        {
            SetPageTitle("管理推荐博客", clubDomainName);

            Club.Club club = GetCurrentClub(clubDomainName);
            // Managing commended items needs its own permission key, which is stricter than
            // viewing the club.
            if (!ClubPermission.AccessCheck(club, CurrentUser, PermissionItemKeys.Instance().ManageCommendedItemOfClub(), HttpContext, SiteUrls.Instance().Login(true)))
                return new EmptyResult();

            //前台
            BreadCrumb.AddBreadCrumbItem(SiteSettingsManager.GetSiteSettings().SiteName, SiteUrls.Instance().Home());
            BreadCrumb.AddBreadCrumbItem(club.ClubName, Url.Action("Home", "ClubDomain", new { clubDomainName = clubDomainName }));

            // The two management crumbs link to the club's management home and then back to this
            // page.
            BreadCrumb.AddBreadCrumbItem("管理", Url.Action("Home", "ClubManage", new { clubDomainName = clubDomainName }));
            BreadCrumb.AddBreadCrumbItem("管理推荐博客", Url.Action("ManageCommendedBlogThreads", "ClubBlog", new { clubDomainName = clubDomainName }));
            return View("Pages/Manage/ManageCommendedBlogThreads.aspx");
        }

        /// <summary>
        /// 推荐博客列表记录
        /// </summary>
        /// <param name="clubDomainName"></param>
        /// <returns></returns>
        [AcceptVerbs(HttpVerbs.Get)]
        public ActionResult Control_ManageCommendedBlogThreads(string clubDomainName)
        {
            Club.Club club = GetCurrentClub(clubDomainName);
            if (!ClubPermission.AccessCheck(club, CurrentUser, PermissionItemKeys.Instance().ManageCommendedItemOfClub(), HttpContext, SiteUrls.Instance().Login(true)))
                return new EmptyResult();

            // Only approved commend records belonging to this club are listed.
            ClubApplicationCommendQuery query = new ClubApplicationCommendQuery();
            query.AuditingStatus = AuditingStatuses.Approved;
            query.ClubID = club.ClubID;
            //查询出全部的推荐记录，以便在管理时可以看到所有的推荐记录
            PagingDataSet<ClubApplicationCommend> commendedThreads = BlogThreadClubCommendManager.Instance().GetCommendedThreads(query, true);
            // This uses View rather than PartialView, and it passes the whole PagingDataSet to the
            // control.
            return View("Controls/Manage/ManageCommendedBlogThreads.ascx", commendedThreads);
        }

        /// <summary>
        /// 返回网站(全部站点）博客记录
        /// </summary>
        /// <param name="sortBy"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        [AcceptVerbs(HttpVerbs.Get)]
        public ActionResult Control_SiteBlogThreads(BlogThreadSortBy sortBy, int pageSize)
        {
            // The query is site-wide and has no club filter. The requested sort is always applied
            // in descending order.
            BlogThreadQuery query = new BlogThreadQuery();
            query.SortBy = sortBy;
            query.SortOrder = SortOrder.Descending;
            query.PageSize = pageSize;
            // Paging is switched off here, and PageSize carries the requested count.
            query.EnablePaging = false;

            query.AuditingStatusForDisplay = AuditingStatusesForDisplay.Approved;
            // Only threads whose display auditing status is Approved are requested.
            PagingDataSet<BlogThread> blogThreads = BlogThreads.GetBlogThreads(query);
            // The control receives only the Records list, without any paging information.
            return PartialView("Controls/Blogs/SiteBlogThreads.ascx", blogThreads.Records);
        }

        /// <summary>
        /// 返回指定用户推荐的博客记录
        /// </summary>
        /// <param name="userID"></param>
        /// <param name="clubDomainName"></param>
        /// <returns></returns>
        [AcceptVerbs(HttpVerbs.Get)]
        public ActionResult Control_MyCommendedBlogThreads(int userID, string clubDomainName)
        {
            // There is no permission check here. The list covers approved commend records made by
            // the given userID within this club.
            Club.Club club = GetCurrentClub(clubDomainName);
            ClubApplicationCommendQuery query = new ClubApplicationCommendQuery();
            query.AuditingStatus = AuditingStatuses.Approved;
            query.CommenderUserID = userID;
            query.ClubID = club.ClubID;
            PagingDataSet<ClubApplicationCommend> commendedThreads = BlogThreadClubCommendManager.Instance().GetCommendedThreads(query, true);

            List<BlogThread> list = new List<BlogThread>();
            // Each commend is turned into its full thread. Null commends, and threads that
            // GetThread cannot return, are skipped, so the list can be shorter than the commend
            // records.
            foreach (ClubApplicationCommend commend in commendedThreads.Records)
            {
                if (commend != null)
                {
                    BlogThread thread = BlogThreads.GetThread(commend.ThreadID, null, false);

                    if (thread != null)
                    {
                        list.Add(thread);
                    }
                }
            }
            return PartialView("Controls/Blogs/MyCommendedBlogThreads.ascx", list);
        }

        /// <summary>
        /// 博客推荐记录，一般在首页上使用
        /// </summary>
        /// <param name="clubDomainName"></param>
        /// <returns></returns>
        [AcceptVerbs(HttpVerbs.Get)]
        public ActionResult Control_ListBlogThreadsBlock(string clubDomainName, int? pageSize)
        {
            //博客首页的指定站点推荐博客块控件

            Club.Club club = GetCurrentClub(clubDomainName);

            ClubApplicationCommendQuery query = new ClubApplicationCommendQuery();
            //推荐记录没有审核的过程，所以不用指定它是否已审核
            query.ClubID = club.ClubID;
            // The block always shows the first page. pageSize is used only when it is positive;
            // null, 0 or -5 all fall back to 10.
            query.EnablePaging = true;
            query.PageIndex = 1;
            //表示返回指定的记录条数
            if (pageSize != null && pageSize > 0)
                query.PageSize = pageSize.Value;
            else
                query.PageSize = 10;
            // Records are ordered by commend sticky date, newest first.
            query.SortBy = ClubApplicationCommendSortBy.CommendStickyDate;
            query.SortOrder = SortOrder.Descending;

            PagingDataSet<ClubApplicationCommend> commendBlogThreads = BlogThreadClubCommendManager.Instance().GetCommendedThreads(query, true);
            // The view gets the full number of matching records alongside the single page it
            // shows.
            ViewData["totalRecords"] = commendBlogThreads.TotalRecords;
            return PartialView("Controls/Blogs/ListBlogThreadsBlock.ascx", commendBlogThreads.Records);
        }

        /// <summary>
        /// 博客删除推荐（后台）
        /// </summary>
        /// <returns></returns>
        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult DeleteCommendBlogThreadsItems(string clubDomainName)
        {
            Club.Club club = GetCurrentClub(clubDomainName);
            if (!ClubPermission.AccessCheck(club, CurrentUser, PermissionItemKeys.Instance().ManageCommendedItemOfClub(), HttpContext, SiteUrls.Instance().Login(true)))
                return new EmptyResult();

            // The checkbox group arrives as a comma-separated ID string. For example, "12,15,"
            // splits into "12", "15" and an empty entry, and the empty entry is skipped.
            string commendItemsCheckBoxGroup = Request.Form.GetString("commendItemsCheckBoxGroup", string.Empty);
            if (!string.IsNullOrEmpty(commendItemsCheckBoxGroup))
            {
                string[] deleteIDs = commendItemsCheckBoxGroup.Split(',');
                if (deleteIDs != null && deleteIDs.Length > 0)
                {
                    foreach (string id in deleteIDs)
                    {
                        //保证id不是空
                        if (!string.IsNullOrEmpty(id))
                        {
                            // A non-numeric entry makes Convert.ToInt32 throw. Any deletions made
                            // earlier in the loop stay in effect.
                            ClubApplicationCommend blogCommends = BlogThreadClubCommendManager.Instance().GetCommendedThread(Convert.ToInt32(id));
                            // A commend is deleted only if it belongs to the current club, so IDs
                            // posted from another club are ignored.
                            if (blogCommends != null && blogCommends.ClubID == club.ClubID)
                                BlogThreadClubCommendManager.Instance().OperateThreadToClub(blogCommends, DataProviderAction.Delete);
                        }
                    }
                }
            }
            // This re-runs the list action, which repeats the permission check and returns the
            // updated management list.
            return Control_ManageCommendedBlogThreads(clubDomainName);
        }

        /// <summary>
        /// 博客首页中使用的博客记录更新
        ///  摘要模式的推荐文章
        /// </summary>
        [AcceptVerbs(HttpVerbs.Get)]
        public ActionResult Control_SummaryBlogThreads(string clubDomainName, int? pageIndex, int? pageSize)
        {
            // The summary list shows approved commend records for the club, ordered by sticky date
            // with the newest first.
            Club.Club club = GetCurrentClub(clubDomainName);
            ClubApplicationCommendQuery query = new ClubApplicationCommendQuery();
            query.ClubID = club.ClubID;

            // A missing or non-positive pageSize becomes 10.
            if (pageSize != null && pageSize > 0)
                query.PageSize = pageSize.Value;
            else
                query.PageSize = 10;

            //在页面刷新时能显示指定页上的博客记录
            if (pageIndex != null && pageIndex > 0)
                query.PageIndex = pageIndex.Value;
            else
                query.PageIndex = 1;

            // Unlike Control_ListBlogThreadsBlock, this list is limited to approved records.
            query.AuditingStatus = AuditingStatuses.Approved;
            query.SortBy = ClubApplicationCommendSortBy.CommendStickyDate;
            query.SortOrder = SortOrder.Descending;

            PagingDataSet<ClubApplicationCommend> commendBlogThreads = BlogThreadClubCommendManager.Instance().GetCommendedThreads(query, true);
            // The effective page values are handed to the view, so a request with pageIndex=-1
            // reports page 1. The whole PagingDataSet is passed so the view can page.
            ViewData["pageIndex"] = query.PageIndex;
            ViewData["pageSize"] = query.PageSize;
            return PartialView("Controls/Blogs/SummaryBlogThreads.ascx", commendBlogThreads);
        }

        /// <summary>
        /// 博客首页中使用的博客记录更新
        /// </summary>
        [AcceptVerbs(HttpVerbs.Get)]
        public ActionResult Control_ListBlogThreads(string clubDomainName, int? pageIndex, int? pageSize)
        {
            Club.Club club = GetCurrentClub(clubDomainName);
            ClubApplicationCommendQuery query = new ClubApplicationCommendQuery();
            query.ClubID = club.ClubID;

            // This list defaults to 20 records per page, while the summary list defaults to 10.
            if (pageSize != null && pageSize > 0)
                query.PageSize = pageSize.Value;
            else
                query.PageSize = 20;

            // A missing or non-positive pageIndex becomes 1, so a refresh can reopen the page it
            // names.
            if (pageIndex != null && pageIndex > 0)
                query.PageIndex = pageIndex.Value;
            else
                query.PageIndex = 1;

            query.AuditingStatus = AuditingStatuses.Approved;
            query.SortBy = ClubApplicationCommendSortBy.CommendStickyDate;
            query.SortOrder = SortOrder.Descending;

            // Apart from the default page size, the query matches Control_SummaryBlogThreads, and
            // the data goes to a different control.
            PagingDataSet<ClubApplicationCommend> commendBlogThreads = BlogThreadClubCommendManager.Instance().GetCommendedThreads(query, true);
            ViewData["pageIndex"] = query.PageIndex;
            ViewData["pageSize"] = query.PageSize;
            return PartialView("Controls/Blogs/ListBlogThreads.ascx", commendBlogThreads);
        }
    }
}

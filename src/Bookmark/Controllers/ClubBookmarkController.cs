/*
 * Serves a club's bookmark section: full pages (home, my recommended, manage recommended) that
 * check club permissions, set the title and breadcrumbs and render a view, plus partial controls
 * that query recommended bookmarks and hand them to user controls. Each action resolves the club
 * from the domain name through GetCurrentClub. It then builds a ClubApplicationCommendQuery or
 * BookmarkQuery and reads the results from BookmarkClubCommendManager or Bookmarks. The delete
 * action ends by re-rendering the management control, so the caller receives the updated list.
 */
namespace DalroNia.Bookmark.Controllers
{
    using System;
    using System.Text;
    using System.Web;
    using System.Web.Mvc;

    using DalroNia.Configuration;
    using DalroNia.Bookmark;
    using DalroNia.Common;
    using DalroNia.Common.Controllers;
    using DalroNia.Club;
    using DalroNia.Web;
    using DalroNia.Utils;


    /// <summary>
    /// Gets club-domain helpers such as GetCurrentClub, SetPageTitle and CurrentUser from
    /// ClubDomainControllerBase.
    /// </summary>
    public class ClubBookmarkController : ClubDomainControllerBase
    {
        /// <summary>
        /// 社区网摘首页
        /// </summary>
        /// <param name="pageIndex">当前分页</param>
        /// <returns>社区网摘首页模板</returns>
        public ActionResult Home(string clubDomainName, int? pageIndex)
        {
            this.SetPageTitle("网摘", clubDomainName);

            Club club = this.GetCurrentClub(clubDomainName);

            // When the current user lacks view permission on the club, the action stops with an
            // EmptyResult; the login URL is passed for the check to use.
            if (!ClubPermission.AccessCheck(club, this.CurrentUser, PermissionItemKeys.Instance().ViewClub(), this.HttpContext, SiteUrls.Instance().Login(true)))
                return new EmptyResult();

            //从设置中获取应用名称
            string title = ClubApplicationSettingss.GetClubApplicationSetting(club.ClubID, ApplicationIDs.Instance().Bookmark()).DisplayNameInClubDomain;
            // The club may leave its display name for the bookmark application empty, in which
            // case the shared resource text is used for the breadcrumb.
            if (string.IsNullOrEmpty(title))
                title = ResourceManager.GetString("ClubDomainMenu_BookMark");

            //面包屑
            BreadCrumb.AddBreadCrumbItem(SiteSettingsManager.GetSiteSettings().SiteName,SiteUrls.Instance().Home());
            // Breadcrumb order matters: site home, then club home, then the bookmark section, each
            // linked by its own route.
            BreadCrumb.AddBreadCrumbItem(club.ClubName, this.Url.Action("Home", "ClubDomain", new { clubDomainName = clubDomainName }));
            BreadCrumb.AddBreadCrumbItem(title, this.Url.Action("Home", "ClubBookmark", new { clubDomainName = clubDomainName }));
            
            return View("Pages/Bookmarks/Home.aspx");

        }

        /// <summary>
        /// 社区网摘首页网摘列表
        /// </summary>
        /// <returns></returns>
        public ActionResult Control_ListHomeBlock(string clubDomainName)
        {
            Club club = this.GetCurrentClub(clubDomainName);

            //获取最新的推荐网摘
            ClubApplicationCommendQuery query = new ClubApplicationCommendQuery();
            // Newest ten recommendations for this club: page 1, sorted by commend ID descending,
            // so the highest IDs come first.
            query.ClubID = club.ClubID;
            query.EnablePaging = true;
            query.PageIndex = 1;
            query.PageSize = 10;
            query.SortBy = ClubApplicationCommendSortBy.ID;
            query.SortOrder = SortOrder.Descending;

            PagingDataSet<ClubApplicationCommend> bookmarkes = BookmarkClubCommendManager.Instance().GetCommendedThreads(query, true);

            // The block is marked visible only when the bookmark application is enabled and the
            // club's setting shows it in the club domain; the view reads the flag from ViewData.
            bool isShow = false;
            if (Applications.IsEnabled(ApplicationIDs.Instance().Bookmark())
                && ClubApplicationSettingss.GetClubApplicationSetting(club.ClubID, ApplicationIDs.Instance().Bookmark()).DisplayInClubDomain)
                isShow = true;
            ViewData["isShow"] = isShow;

            return PartialView("Controls/Bookmarks/ListHomeBlock.ascx", bookmarkes);
        }

        /// <summary>
        /// 社区网摘首页最新的公开网摘列表
        /// </summary>
        /// <returns></returns>
        public ActionResult Control_ListBookmarksBlock(string clubDomainName)
        {
            // Lists the latest public, normally audited bookmarks with their tags, sorted by
            // creation date descending; the query takes no club filter.
            BookmarkQuery query = new BookmarkQuery();
            query.SiteCategoryID = -1;
            query.IsPublic = true;
            query.IncludeTags = true;
            query.SortBy = BookmarkSortBy.DateCreated;
            query.SortOrder = SortOrder.Descending;
            query.PageSize = 10;
            query.EnablePaging = false;
            query.AuditingStatusForDisplay = AuditingStatusesForDisplay.Normal;

            bool isShow = false;
            // Unlike the club home block, visibility here depends only on whether the bookmark
            // application is enabled.
            if (Applications.IsEnabled(ApplicationIDs.Instance().Bookmark()))
                isShow = true;
            ViewData["isShow"] = isShow;

            //获取最新的网摘
            PagingDataSet<Bookmark> bookmarkes = Bookmarks.GetBookmarks(query);

            // Only Records is handed to the control, so it gets the bookmarks without paging
            // totals.
            return PartialView("Controls/Bookmarks/ListBookmarksBlock.ascx", bookmarkes.Records);
        }

        /// <summary>
        /// 我推荐的
        /// </summary>
        /// <returns></returns>
        public ActionResult Control_MyRecommendedBlock(string clubDomainName)
        {
            Club club = this.GetCurrentClub(clubDomainName);

            ClubApplicationCommendQuery query = new ClubApplicationCommendQuery();
            query.AuditingStatus = AuditingStatuses.Normal;
            query.ClubID = club.ClubID;
            // Restricts the list to recommendations the current user made in this club that have
            // normal auditing status.
            query.CommenderUserID = CurrentUser.UserID;
            query.EnablePaging = false;
            query.PageSize = 10;
            query.SortOrder = SortOrder.Descending;
            query.SortBy = ClubApplicationCommendSortBy.ID;

            PagingDataSet<ClubApplicationCommend> clubApplicationCommends = BookmarkClubCommendManager.Instance().GetCommendedThreads(query, true);

            return PartialView("Controls/Bookmarks/MyRecommendedBlock.ascx", clubApplicationCommends.Records);
        }

        /// <summary>
        /// 列出网摘
        /// </summary>
        /// <param name="clubDomainName">社区域名</param>
        /// <param name="isMyRecommended">是否是我推荐的</param>
        /// <param name="pageIndex">当前分页</param>
        /// <returns></returns>
        public ActionResult Control_ListBookmarks(string clubDomainName, bool isMyRecommended, int? pageIndex)
        {
            Club club = this.GetCurrentClub(clubDomainName);

            ViewData["club"] = club;

            ClubApplicationCommendQuery query = new ClubApplicationCommendQuery();
            query.AuditingStatus = AuditingStatuses.Normal;
            query.ClubID = club.ClubID;

            //是我推荐的则加入查询条件
            if (isMyRecommended)
            {
                // When isMyRecommended is true the list narrows to the current user's
                // recommendations; otherwise all normally audited recommendations of the club are
                // paged.
                query.CommenderUserID = CurrentUser.UserID;
            }

            query.EnablePaging = true;
            query.SortBy = ClubApplicationCommendSortBy.ID;
            query.SortOrder = SortOrder.Descending;
            query.PageSize = 10;
            // With no pageIndex the query keeps its own default page index.
            if (pageIndex.HasValue)
            {
                query.PageIndex = pageIndex.Value;
            }

            PagingDataSet<ClubApplicationCommend> clubApplicationCommends = BookmarkClubCommendManager.Instance().GetCommendedThreads(query, true);
            
            ViewData["isMyRecommended"] = isMyRecommended;

            // The whole PagingDataSet is passed, not just Records, so the view has totals for
            // paging; club and isMyRecommended travel in ViewData.
            return PartialView("Controls/Bookmarks/ListBookmarks.ascx", clubApplicationCommends);
        }

        /// <summary>
        /// 我推荐的网摘
        /// </summary>
        /// <returns>社区我推荐的页面模板</returns>
        public ActionResult MyRecommendedBookmarks(string clubDomainName,int? pageIndex)
        {
            this.SetPageTitle("我推荐的网摘", clubDomainName);

            Club club = this.GetCurrentClub(clubDomainName);

            // Same permission check, title fallback and breadcrumb trail as Home; only the page
            // title and view differ.
            if (!ClubPermission.AccessCheck(club, this.CurrentUser, PermissionItemKeys.Instance().ViewClub(), this.HttpContext, SiteUrls.Instance().Login(true)))
                return new EmptyResult();

            //从设置中获取应用名称
            string title = ClubApplicationSettingss.GetClubApplicationSetting(club.ClubID, ApplicationIDs.Instance().Bookmark()).DisplayNameInClubDomain;
            if (string.IsNullOrEmpty(title))
                title = ResourceManager.GetString("ClubDomainMenu_BookMark");

            //面包屑
            BreadCrumb.AddBreadCrumbItem(SiteSettingsManager.GetSiteSettings().SiteName, SiteUrls.Instance().Home());
            BreadCrumb.AddBreadCrumbItem(club.ClubName, this.Url.Action("Home", "ClubDomain", new { clubDomainName = clubDomainName }));
            BreadCrumb.AddBreadCrumbItem(title, this.Url.Action("Home", "ClubBookmark", new { clubDomainName = clubDomainName }));

            return View("Pages/Bookmarks/MyRecommendedBookmarks.aspx");
        }

        /// <summary>
        /// 管理推荐网摘
        /// </summary>
        /// <returns>管理网摘页面模板</returns>
        public ActionResult ManageCommendedBookmarks(string clubDomainName)
        {
            this.SetPageTitle("管理推荐网摘", clubDomainName);

            Club club = this.GetCurrentClub(clubDomainName);

            // This page requires the permission to manage the club's recommended items, not just
            // the permission to view the club.
            if (!ClubPermission.AccessCheck(club, this.CurrentUser, PermissionItemKeys.Instance().ManageCommendedItemOfClub(), this.HttpContext, SiteUrls.Instance().Login(true)))
                return new EmptyResult();

            BreadCrumb.AddBreadCrumbItem(SiteSettingsManager.GetSiteSettings().SiteName, SiteUrls.Instance().Home());
            BreadCrumb.AddBreadCrumbItem(club.ClubName, this.Url.Action("Home", "ClubDomain", new { clubDomainName = clubDomainName }));
            // The trail adds the club management home between the club and this page.
            BreadCrumb.AddBreadCrumbItem("管理", this.Url.Action("Home", "ClubManage", new { clubDomainName = clubDomainName }));
            BreadCrumb.AddBreadCrumbItem("管理推荐网摘", this.Url.Action("ManageCommendedBookmarks", "ClubBookmark", new { clubDomainName = clubDomainName }));

            return View("Pages/Manage/ManageCommendedBookmarks.aspx");
        }

        /// <summary>
        /// 管理推荐网摘
        /// </summary>
        /// <returns></returns>
        public ActionResult Control_ManageCommendedBookmarks(string clubDomainName)
        {
            Club club = this.GetCurrentClub(clubDomainName);

            ClubApplicationCommendQuery query = new ClubApplicationCommendQuery();
            // Loads the club's normally audited recommendations without setting paging or sorting,
            // so the query's defaults apply.
            query.AuditingStatus = AuditingStatuses.Normal;
            query.ClubID = club.ClubID;
            PagingDataSet<ClubApplicationCommend> clubApplicationCommends = BookmarkClubCommendManager.Instance().GetCommendedThreads(query, true);

            return View("Controls/Manage/ManageCommendedBookmarks.ascx", clubApplicationCommends);
        }

        /// <summary>
        /// 管理推荐网摘时，是否推荐到社区动作使用到的请求
        /// </summary>
        /// <param name="clubDomainName">社区域名</param>
        /// <returns>管理推荐网摘</returns>
        public ActionResult DeleteCommendBookmarkItems(string clubDomainName)
        {
            Club club = this.GetCurrentClub(clubDomainName);

            // Deleting needs the same manage-recommended permission as the management page.
            if (!ClubPermission.AccessCheck(club, this.CurrentUser, PermissionItemKeys.Instance().ManageCommendedItemOfClub(), this.HttpContext, SiteUrls.Instance().Login(true)))
                return new EmptyResult();

            // The checkbox group posts the selected IDs as one comma-separated string; for example
            // "12,15," splits into "12", "15" and an empty entry, which is skipped.
            string commendItems = Request.Form.GetString("commendItemsCheckBoxGroup", string.Empty);
            if (!string.IsNullOrEmpty(commendItems))
            {
                string[] threads = commendItems.Split(',');
                foreach (string item in threads)
                {
                    if (!string.IsNullOrEmpty(item))
                    {
                        // Convert.ToInt32 throws FormatException on a non-numeric item, which ends
                        // the loop.
                        ClubApplicationCommend clubApplicationCommend = BookmarkClubCommendManager.Instance().GetCommendedThread(Convert.ToInt32(item));
                        // Only recommendations that exist and belong to this club are deleted, so
                        // an ID from another club is ignored.
                        if (clubApplicationCommend != null && clubApplicationCommend.ClubID == club.ClubID)
                            BookmarkClubCommendManager.Instance().OperateThreadToClub(clubApplicationCommend, DataProviderAction.Delete);
                    }
                }
            }
            // Re-renders the management control with the updated list for the caller.
            return Control_ManageCommendedBookmarks(clubDomainName);
        }
    }
}

/*
 * Serves the management pages for bookmarks and their comments: filtered, paged lists, editing,
 * deletion, audit status changes and site category assignment. The search actions do not query
 * anything themselves. They copy the posted keyword and user ID into the query string (key,
 * userID) and redirect to the list actions, which read them back through the private
 * Convert…FromQueryString helpers. Batch actions read a comma-separated checkbox field from the
 * posted form. Comment entries in that field are "commentID:bookmarkID" pairs. The per-item and
 * batch delete and audit actions return to the referring page, while the Control_ actions render
 * partial views.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Web.Mvc;
using DalroNia.Application;
using DalroNia.Common;
using DalroNia.Common.Controllers;
using DalroNia.Utils;
using DalroNia.Configuration;
using DalroNia.Web;

namespace DalroNia.Bookmark.Controllers
{
    [ManageAuthorizeAttribute]
    public class ManageBookmarkController : ManageControllerBase
    {
        /// <summary>
        /// 网摘管理
        /// </summary>
        /// <param name="status">网摘状态</param>
        /// <param name="pageIndex">页码</param>
        /// <returns>网摘管理列表视图</returns>
        public ActionResult ManageBookmarks(AuditingStatusesForDisplay? status, int? pageIndex)
        {
            SetPageTitle("网摘管理");
            // Bookmarks default to the Pass status when none is given, whereas ManageComments
            // defaults to Pending.
            if (!status.HasValue)
            {
                status = AuditingStatusesForDisplay.Pass;//设置默认
            }

            BookmarkQuery query = new BookmarkQuery();
            // Picks up key and userID, which SearchBookmark put in the query string. For example,
            // userID=0 still parses and sets UserID to 0.
            ConvertBookmarkFromQueryString(query);

            query.IsPublic = null;//加载全部网摘
            query.AuditingStatusForDisplay = status;
            // Page 1, 0 or a missing page leaves the query's own PageIndex untouched; for example,
            // pageIndex=3 sets 3 and pageIndex=1 sets nothing.
            if (pageIndex.HasValue && pageIndex.Value > 1)
            {
                query.PageIndex = pageIndex.Value;
            }
            query.PageSize = 15;

            PagingDataSet<Bookmark> bookmarks = Bookmarks.GetBookmarks(query);
            // Hands the resolved status, including the default, to the view alongside the paged
            // results.
            ViewData["status"] = status;
            return View("Pages/Bookmarks/ManageBookmarks.aspx", bookmarks);
        }

        /// <summary>
        /// 編輯網摘
        /// </summary>
        /// <param name="bookmarkID">网摘ID</param>
        /// <param name="pageIndex">分页显示页码</param>
        /// <returns>编辑网摘 部分视图</returns>
        public ActionResult Control_EditBookmark(int bookmarkID, int? pageIndex)
        {
            Bookmark bookmark = Bookmarks.GetBookmark(bookmarkID, false);
            // A missing bookmark raises BookmarkNotFound instead of rendering the partial view
            // with no model.
            if (bookmark == null)
            {
                throw new PRIBENIXException(ExceptionType.BookmarkNotFound);
            }

            return this.PartialView("Controls/Bookmarks/EditBookmark.ascx", bookmark);
        }

        /// <summary>
        /// 搜索网摘
        /// </summary>
        /// <param name="status">审核状态</param>
        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult SearchBookmark(AuditingStatusesForDisplay? status)
        {
            SetPageTitle("搜索网摘");
            string bodyKeywords = Request.Form.GetString("searchBodyKeywords", string.Empty).Trim();
            int userID = Request.Form.GetInt("searchUserID", 0);
            // pageIndex is not carried over, so a new search always lands on the list's default
            // page. An absent user ID is sent as userID=0.
            return RedirectToAction("ManageBookmarks", new { status = status, key = bodyKeywords, userID = userID });
        }


        /// <summary>
        /// 編輯網摘類別
        /// </summary>
        public ActionResult Control_EditBookmarkSiteCategory(AuditingStatusesForDisplay? status)
        {
            // Loads every site category registered for the bookmark application; this is the
            // partial view's model whether or not anything was selected.
            List<SiteCategory> siteCategories = SiteCategories.Instance(ApplicationIDs.Instance().Bookmark()).GetAll();

            string[] selectedSiteCategoryIDs = null;
            // The field holds comma-separated IDs. For example, "12,abc,0,7" parses to 12, 0, 0, 7
            // through TryParse, and only 12 and 7 are kept, since non-numeric and non-positive
            // entries are dropped.
            if (!string.IsNullOrEmpty(Request.Form.GetString("bookmarkCheckBoxGroup", string.Empty)))
            {
                selectedSiteCategoryIDs = Request.Form.GetString("bookmarkCheckBoxGroup", string.Empty).Split(',');

                if (selectedSiteCategoryIDs != null && selectedSiteCategoryIDs.Length > 0)
                {
                    List<int> selectedSiteCategoryIDList = new List<int>();
                    foreach (string selectedSiteCategoryID in selectedSiteCategoryIDs)
                    {
                        int siteCategoryID = 0;
                        Int32.TryParse(selectedSiteCategoryID, out siteCategoryID);
                        if (siteCategoryID > 0)
                            selectedSiteCategoryIDList.Add(siteCategoryID);
                    }

                    // These three ViewData entries are set only when the posted field is
                    // non-empty; otherwise the view gets the category list alone.
                    ViewData["list"] = selectedSiteCategoryIDList;
                    ViewData["isChecked"] = true;
                    ViewData["categoryStatus"] = status;
                }
            }

            return this.PartialView("Controls/Bookmarks/EditBookmarkSiteCategory.ascx", siteCategories);
        }

        /// <summary>
        /// 修改网摘
        /// </summary>
        /// <param name="bookmarkID">网摘ID</param>
        /// <param name="pageIndex">分页 显示页码</param>
        /// <returns>重定向到Control_EditBookmark页面</returns>
        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult UpdateBookmark(int bookmarkID, int? pageIndex)
        {
            // Title, thumbnail, body and the three hit counters are overwritten from the form;
            // form names differ from the properties ("Thumbnail" to ThumbnailUrl, "Brief" to
            // Body).
            Bookmark bookmark = Bookmarks.GetBookmark(bookmarkID, true);
            bookmark.Title = Request.Form.GetString("title", string.Empty).Trim();
            bookmark.ThumbnailUrl = Request.Form.GetString("Thumbnail", string.Empty).Trim();
            bookmark.Body = Request.Form.GetString("Brief", string.Empty).Trim();

            // Convert.ToInt32 requires each counter field to hold an integer string. An empty or
            // missing field becomes string.Empty, on which it throws FormatException before
            // UpdateBookmark runs.
            bookmark.HitTimes = Convert.ToInt32(Request.Form.GetString("hitTimes", string.Empty).Trim());
            bookmark.WeekHitTimes = Convert.ToInt32(Request.Form.GetString("weekHitTimes", string.Empty).Trim());
            bookmark.DayHitTimes = Convert.ToInt32(Request.Form.GetString("dayHitTimes", string.Empty).Trim());

            Bookmarks.UpdateBookmark(bookmark);
            // TempData survives the redirect, so the edit partial rendered next can show the
            // success state.
            TempData["StatusMessageType"] = StatusMessageType.Success;
            return RedirectToAction("Control_EditBookmark", new { bookmarkID = bookmarkID, pageIndex = pageIndex });
        }

        /// <summary>
        /// 删除网摘
        /// </summary>
        /// <param name="bookmarkID">网摘ID</param>
        /// <returns>重定向到来源页面</returns>
        public ActionResult DeleteBookmark(int bookmarkID)
        {
            Bookmarks.DeleteBookmark(bookmarkID);
            // Returns the user to the page the delete link was on, so list filters and paging in
            // that URL are kept.
            return this.Redirect(Request.UrlReferrer.AbsoluteUri);
        }

        /// <summary>
        /// 批量删除网摘
        /// </summary>
        /// <returns>重定向到来源页面</returns>
        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult DeleteBookmarks()
        {
            string[] selectedBookmarkIDs = null;
            if (!string.IsNullOrEmpty(Request.Form.GetString("bookmarkCheckBoxGroup", string.Empty)))
            {
                selectedBookmarkIDs = Request.Form.GetString("bookmarkCheckBoxGroup", string.Empty).Split(',');
                if (selectedBookmarkIDs != null && selectedBookmarkIDs.Length > 0)
                {
                    // Each selected ID is deleted with its own call; only entries that parse to a
                    // positive number are deleted.
                    foreach (string bookmarkID in selectedBookmarkIDs)
                    {
                        if (Convert.ToInt32(bookmarkID) > 0)
                            Bookmarks.DeleteBookmark(Convert.ToInt32(bookmarkID));
                    }
                }
            }
            return this.Redirect(Request.UrlReferrer.AbsoluteUri);
        }

        /// <summary>
        /// 批量审核网摘
        /// </summary>
        /// <param name="isPass">是否审核通过</param>
        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult UpdateBookmarkAuditingStatuses(bool isPass)
        {
            string[] selectedBookmarkIDs = null;
            if (!string.IsNullOrEmpty(Request.Form.GetString("bookmarkCheckBoxGroup", string.Empty)))
            {
                selectedBookmarkIDs = Request.Form.GetString("bookmarkCheckBoxGroup", string.Empty).Split(',');
                if (selectedBookmarkIDs != null && selectedBookmarkIDs.Length > 0)
                {
                    // Positive IDs are collected first so the new status is applied to the whole
                    // selection in a single call.
                    List<int> selectedBookmarkIDList = new List<int>();
                    foreach (string bookmarkID in selectedBookmarkIDs)
                    {
                        if (Convert.ToInt32(bookmarkID) > 0)
                            selectedBookmarkIDList.Add(Convert.ToInt32(bookmarkID));
                    }
                    // isPass true maps to Pass and false maps to Failure.
                    Bookmarks.UpdateBookmarkAuditingStatuses(selectedBookmarkIDList, isPass ? AuditingStatuses.Pass : AuditingStatuses.Failure);
                }
            }
            return this.Redirect(Request.UrlReferrer.AbsoluteUri);
        }


        /// <summary>
        /// 批量更新网摘的所属站点类别
        /// </summary>
        /// <param name="status">网摘状态(用于：重定向后的视图切换)</param>
        /// <param name="list">网摘Id列表(用于：重定向后的视图切换)</param>
        /// <param name="pageIndex">分页 显示页码(用于：重定向后的视图切换)</param>
        /// <returns>重定向到ManageBookmarks页面</returns>
        public ActionResult UpdateBookmarkSiteCategories(List<int> list, AuditingStatusesForDisplay? status, int? pageIndex)
        {
            // The target category comes from the "categoryDDL" form field, defaulting to 0. It is
            // passed on without a positivity check, unlike Control_UpdateSiteCategories, which
            // requires a value above 0. The list parameter is filled by MVC model binding from the
            // request.
            int siteCategoryID = Request.Form.GetInt("categoryDDL", 0);
            Bookmarks.UpdateBookmarkSiteCategories(list, siteCategoryID);

            TempData["StatusMessageType"] = StatusMessageType.Success;
            // Status and page are carried through the redirect so the user returns to the same tab
            // and page of ManageBookmarks.
            return RedirectToAction("ManageBookmarks", new { status = status, pageIndex = pageIndex });
        }


        /// <summary>
        /// 评论管理
        /// </summary>
        /// <param name="status">网摘状态</param>
        /// <param name="pageIndex">页码</param>
        /// <returns>评论管理列表视图</returns>
        public ActionResult ManageComments(AuditingStatusesForDisplay? status, int? pageIndex)
        {
            SetPageTitle("评论管理");
            if (!status.HasValue)
            {
                status = AuditingStatusesForDisplay.Pending;//设置默认
            }

            BookmarkCommentQuery query = new BookmarkCommentQuery();
            // Fills BodyKeywords here, whereas the bookmark list maps the same key to
            // TitleKeywords.
            ConvertCommentFromQueryString(query);

            query.AuditingStatusForDisplay = status;
            if (pageIndex.HasValue && pageIndex.Value > 1)
            {
                query.PageIndex = pageIndex.Value;
            }
            query.PageSize = 15;

            PagingDataSet<BookmarkComment> comments = Bookmarks.GetBookmarkComments(query);
            ViewData["status"] = status;
            return View("Pages/Bookmarks/ManageComments.aspx", comments);
        }

        /// <summary>
        /// 搜索网摘评论
        /// </summary>
        /// <param name="status">审核状态</param>
        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult SearchBookmarkComments(AuditingStatusesForDisplay? status)
        {
            SetPageTitle("搜索网摘评论");
            string bodyKeywords = Request.Form.GetString("searchBodyKeywords", string.Empty).Trim();
            int userID = Request.Form.GetInt("searchUserID", 0);
            return RedirectToAction("ManageComments", new { status = status, key = bodyKeywords, userID = userID });
        }


        /// <summary>
        /// 删除评论
        /// </summary>
        /// <param name="commentID">评论ID</param>
        /// <returns>重定向至来源页面</returns>
        public ActionResult DeleteComment(int commentID, int bookmarkID)
        {
            // Both IDs are passed to the deletion, so the comment's bookmark must be known.
            Bookmarks.DeleteComment(commentID, bookmarkID);
            return this.Redirect(Request.UrlReferrer.AbsoluteUri);
        }


        /// <summary>
        /// 批量删除网摘评论
        /// </summary>
        /// <returns>重定向至来源页面</returns>
        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult DeleteComments()
        {
            string[] selectedBookmarkCommentIDs = null;
            if (!string.IsNullOrEmpty(Request.Form.GetString("commentCheckBoxGroup", string.Empty)))
            {
                selectedBookmarkCommentIDs = Request.Form.GetString("commentCheckBoxGroup", string.Empty).Split(',');
                if (selectedBookmarkCommentIDs != null && selectedBookmarkCommentIDs.Length > 0)
                {
                    foreach (string commentID in selectedBookmarkCommentIDs)
                    {
                        // Each entry is "commentID:bookmarkID". For example, "45:12" calls
                        // DeleteComment(45, 12). Entries are not filtered by sign here.
                        string[] bookmarkCommentIDs = commentID.Split(':');
                        Bookmarks.DeleteComment(Convert.ToInt32(bookmarkCommentIDs[0]), Convert.ToInt32(bookmarkCommentIDs[1]));
                    }
                }
            }
            return this.Redirect(Request.UrlReferrer.AbsoluteUri);
        }

        /// <summary>
        /// 网摘评论审核
        /// </summary>
        /// <param name="isPass">是否审核通过</param>
        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult UpdateCommentAuditingStatuses(bool isPass)
        {
            string[] selectedBookmarkCommentIDs = null;
            if (!string.IsNullOrEmpty(Request.Form.GetString("commentCheckBoxGroup", string.Empty)))
            {
                selectedBookmarkCommentIDs = Request.Form.GetString("commentCheckBoxGroup", string.Empty).Split(',');
                if (selectedBookmarkCommentIDs != null && selectedBookmarkCommentIDs.Length > 0)
                {
                    List<int> selectedBookmarkCommentIDList = new List<int>();
                    foreach (string bookmarkCommentID in selectedBookmarkCommentIDs)
                    {
                        // Only the comment ID part is used for auditing. For example, "45:12" adds
                        // 45, and the bookmark ID is ignored.
                        string[] bookmarkCommentIDs = bookmarkCommentID.Split(':');
                        if (Convert.ToInt32(bookmarkCommentIDs[0]) > 0)
                            selectedBookmarkCommentIDList.Add(Convert.ToInt32(bookmarkCommentIDs[0]));
                    }
                    Bookmarks.UpdateBookmarkCommentAuditingStatuses(selectedBookmarkCommentIDList, isPass ? AuditingStatuses.Pass : AuditingStatuses.Failure);
                }
            }
            return this.Redirect(Request.UrlReferrer.AbsoluteUri);
        }


        /// <summary>
        /// 网摘站点类别管理
        /// </summary>
        public ActionResult ManageCategories()
        {
            // The view gets one less than the configured level, e.g. a SiteCategoryLevel of 3
            // gives a depth of 2.
            ViewData["SiteCategoryDepth"] = BookmarkConfiguration.Instance().SiteCategoryLevel - 1;
            return View("Pages/Bookmarks/ManageCategories.aspx");
        }
        /// <summary>
        /// 设置站点类别页面
        /// </summary>
        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult Control_SetSiteCategories()
        {
            // The selection is kept as the raw comma-separated string rather than parsed.
            string selectedThreadIDs = Request.Form.GetString("bookmarkCheckBoxGroup", string.Empty);

            if (!string.IsNullOrEmpty(selectedThreadIDs))
            {
                // Control_UpdateSiteCategories takes the same comma-separated string as its
                // parameter and stores it back under this key.
                ViewData["ListThreadID"] = selectedThreadIDs;
            }
            else
            {
                // With nothing selected, the partial view is rendered with a failure message and
                // no category model.
                ViewData["StatusMessageType"] = StatusMessageType.Failure;
                ViewData["StatusMessageContent"] = "请选中要操作的网摘";
                return PartialView("Controls/Bookmarks/SetSiteCategories.ascx");
            }

            // Here the application ID comes from BookmarkConfiguration, while
            // Control_EditBookmarkSiteCategory uses ApplicationIDs.
            List<SiteCategory> siteCategories = SiteCategories.Instance(BookmarkConfiguration.Instance().ApplicationID).GetAll();

            return this.PartialView("Controls/Bookmarks/SetSiteCategories.ascx", siteCategories);
        }
        /// <summary>
        /// 设置 站点类别 批量操作
        /// </summary>
        /// <param name="selectedThreadIDsString">要操作的网摘ID</param>
        public ActionResult Control_UpdateSiteCategories(string selectedThreadIDsString)
        {
            string[] selectedThreadIDs = selectedThreadIDsString.Split(',');

            if (selectedThreadIDs != null && selectedThreadIDs.Length > 0)
            {
                List<int> selectedThreadIDList = new List<int>();
                foreach (string selectedThreadID in selectedThreadIDs)
                {
                    // Only positive IDs are collected for the category change.
                    if (Convert.ToInt32(selectedThreadID) > 0)
                        selectedThreadIDList.Add(Convert.ToInt32(selectedThreadID));
                }

                // A missing field yields -1, so without a chosen category nothing is updated and a
                // Hint message is shown instead.
                int toCategoryID = Request.Form.GetInt("toCategoryID", -1);
                if (toCategoryID > 0)
                {
                    Bookmarks.UpdateBookmarkSiteCategories(selectedThreadIDList, toCategoryID);


                    ViewData["StatusMessageType"] = StatusMessageType.Success;
                    ViewData["StatusMessageContent"] = "设置站点类别批量操作成功";
                }
                else
                {
                    ViewData["StatusMessageType"] = StatusMessageType.Hint;
                    ViewData["StatusMessageContent"] = "设置站点类别操作失败，请选择一个站点类别";
                }
            }

            // The selection string and category list are put back on every outcome, so the same
            // partial re-renders ready for another attempt.
            ViewData["ListThreadID"] = selectedThreadIDsString;
            List<SiteCategory> siteCategories = SiteCategories.Instance(BookmarkConfiguration.Instance().ApplicationID).GetAll();
            return this.PartialView("Controls/Bookmarks/SetSiteCategories.ascx", siteCategories);
        }

        //从查询字符串中分析出参数值
        private void ConvertCommentFromQueryString(BookmarkCommentQuery query)
        {
            // Trim runs after the emptiness check, so a whitespace-only key such as "  " still
            // sets BodyKeywords, to "".
            if (!string.IsNullOrEmpty(Request.QueryString["key"]))
            {
                query.BodyKeywords = Request.QueryString["key"].Trim();
            }
            if (!string.IsNullOrEmpty(Request.QueryString["userID"]))
            {
                // The user ID is parsed from the trimmed string; for example, "0" sets UserID to
                // 0.
                query.UserID = Convert.ToInt32(Request.QueryString["userID"].Trim());
            }
        }

        //从查询字符串中分析出参数值
        private void ConvertBookmarkFromQueryString(BookmarkQuery query)
        {
            if (!string.IsNullOrEmpty(Request.QueryString["key"]))
            {
                // The same "key" parameter filters titles for bookmarks, not bodies.
                query.TitleKeywords = Request.QueryString["key"].Trim();
            }
            if (!string.IsNullOrEmpty(Request.QueryString["userID"]))
            {
                query.UserID = Convert.ToInt32(Request.QueryString["userID"].Trim());
            }
        }
    }

}

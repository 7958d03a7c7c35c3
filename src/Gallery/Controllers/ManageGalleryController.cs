/*
 * Serves the back-office pages that moderate gallery photos and photo comments. Full-page actions
 * set a title and a status filter in ViewData and render a page. Control_ actions build a paged
 * query from route values and query-string filters and return a partial list. Batch actions read
 * the comma-separated CheckBoxGroup form field, turn it into IDs, call Photos or PhotoComments,
 * put a status message in TempData so it survives the redirect, and redirect to returnUrl.
 * Assigning site categories takes two steps: Control_SetSiteCategories puts the raw selection into
 * ViewData["ListThreadID"], and Control_UpdateSiteCategories receives it back as
 * selectedThreadIDsString.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using DalroNia.Common;
using DalroNia.Web;
using DalroNia.Application;
using DalroNia.Gallery;
using DalroNia.Framework;
using DalroNia.Common.Controllers;
using DalroNia.Utils;

namespace DalroNia.Gallery.Controllers
{
    [ManageAuthorize]
    public class ManageGalleryController : ManageControllerBase
    {
        /// <summary>
        /// Sticky order that SetTop passes to Photos.SetSticky. CancelTop passes 0 instead, so
        /// changing this value only affects what SetTop writes.
        /// </summary>
        int topSpecialOrder = 1;

        /// <summary>
        /// The status filter is resolved in three steps, and the last one that applies wins. It
        /// starts as NotNormal, the bound status replaces it, and a positive SelectStatuses query
        /// value replaces that. For example, status=Normal with SelectStatuses=2 ends as
        /// (AuditingStatusesForDisplay)2. No photos are loaded here; only the status goes to the
        /// view.
        /// </summary>
        public ActionResult ListGalleries(AuditingStatusesForDisplay? status)
        {

            SetPageTitle("相册管理");
            ViewData["status"] = AuditingStatusesForDisplay.NotNormal;
            if (status.HasValue)
                ViewData["status"] = status.Value;
            // The -1 fallback is never positive, so a missing SelectStatuses leaves the earlier
            // choice in place.
            int selectStatuses = Request.QueryString.GetInt("SelectStatuses", -1);
            if(selectStatuses >0)
                ViewData["status"] = (AuditingStatusesForDisplay)selectStatuses;

            return View("Pages/Gallery/ManageGalleries.aspx");

        }

        /// <summary>
        /// Returns one page of 17 photos, newest first. A null or non-positive pageIndex becomes 1,
        /// and a null status becomes NotNormal.
        /// </summary>
        public ActionResult Control_ListGalleries(AuditingStatusesForDisplay? status, int? pageIndex)
        {
            
            int pagesize = 17;

            PhotoQuery query = new PhotoQuery();
            // Turned off so the moderation list is not restricted to public photos.
            query.OnlyPublic = false;
            if (pageIndex != null && pageIndex.Value > 0)
                query.PageIndex = pageIndex.Value;
            else
                query.PageIndex = 1;
            if (status != null)
                query.AuditingStatusForDisplay = status.Value;
            else
                query.AuditingStatusForDisplay = AuditingStatusesForDisplay.NotNormal;
            query.PageSize = pagesize;
            query.SortBy = PhotoSortBy.CreatedTime;
            query.SortOrder = SortOrder.Descending;
            // The owner and keyword filters read the CommentUserID and CommentKeyWords query keys,
            // the same keys the comment list uses. The keyword text is trimmed.
            query.OwnerUserID = Request.QueryString.GetInt("CommentUserID", -1);
            query.SubjectKeywords = Request.QueryString.GetString("CommentKeyWords",string.Empty).Trim();
            PagingDataSet<Photo> _galleries = Photos.GetPhotos(query, false);
            return PartialView("Controls/Gallery/ListGalleries.ascx", _galleries);
        }


        /// <summary>
        /// Deletes the single photo named by the threadID query value, then sends the browser back
        /// to the page it came from. Only negative IDs are rejected up front, including the -1
        /// fallback for a missing value. An ID with no matching photo throws instead of deleting.
        /// </summary>
        [AcceptVerbs(HttpVerbs.Get)]
        public ActionResult DeleteGallery(AuditingStatusesForDisplay? status, int? pageIndex)
        {
            int threadID = Request.QueryString.GetInt("threadID", -1);
            if (threadID < 0) throw new ArgumentException("图片threadID错误！");
            Photo gallery = Photos.GetPhoto(threadID);
            if (gallery == null) throw new ArgumentException(string.Format("{0}图片不存在",threadID));

            Photos.DeletePicture(gallery);

            return Redirect(Request.UrlReferrer.ToString());
        }

        /// <summary>
        /// Deletes each selected photo one at a time. Entries that are not integers, or not greater
        /// than 0, are skipped silently. For example, "12,abc,0,15" deletes 12 and 15. The success
        /// message is set whenever the field has text, even if no entry parsed.
        /// </summary>
        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult DeleteGalleries(string returnUrl)
        {
            var checkboxgrpval = Request.Form["CheckBoxGroup"];
            if (!string.IsNullOrEmpty(checkboxgrpval))
            {
                string[] galleryID = checkboxgrpval.Split(',');
                // Split on a non-empty string returns at least one element, so this branch runs
                // whenever the field has text.
                if (galleryID != null && galleryID.Length > 0)
                {
                    int _threadID;
                    foreach (string _galleryID in galleryID)
                    {
                        if (int.TryParse(_galleryID, out _threadID))
                        {
                            if (_threadID > 0)
                            {
                                Photo gallery = Photos.GetPhoto(_threadID);
                                Photos.DeletePicture(gallery);
                            }
                        }
                    }

                    TempData["StatusMessageType"] = StatusMessageType.Success;
                    TempData["StatusMessageContent"] = "图片批量删除成功";
                }
            }
            else
            {
                TempData["StatusMessageType"] = StatusMessageType.Error;
                TempData["StatusMessageContent"] = "请选中要删除的图片";
            }
            return Redirect(returnUrl);
        }

        /// <summary>
        /// Collects every entry that int.Parse accepts and swallows the exception for the rest.
        /// Unlike DeleteGalleries, zero and negative values are kept. For example, "3,x,-2" sends
        /// [3, -2]. The whole list is applied in a single UpdateAuditingStatus call.
        /// </summary>
        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult UpdateGalleryAuditingStatus(string returnUrl, AuditingStatuses auditingStatus)
        {
            var checkboxgrpval = Request.Form["CheckBoxGroup"];
            if (!string.IsNullOrEmpty(checkboxgrpval))
            {
                string[] galleryID = checkboxgrpval.Split(',');
                if (galleryID != null && galleryID.Length > 0)
                {
                    List<int> _threadIDs = new List<int>();
                    foreach (string _galleryID in galleryID)
                    {
                        try
                        {
                            int _threadID = int.Parse(_galleryID);
                            _threadIDs.Add(_threadID);
                        }
                        catch
                        {
                        }
                    }

                    Photos.UpdateAuditingStatus(_threadIDs, auditingStatus);

                    TempData["StatusMessageType"] = StatusMessageType.Success;
                    TempData["StatusMessageContent"] = "图片批量操作成功";
                }
            }
            else
            {
                TempData["StatusMessageType"] = StatusMessageType.Error;
                TempData["StatusMessageContent"] = "请选中要操作的图片";
            }
            return Redirect(returnUrl);
        }


        /// <summary>
        /// The content-administrator check runs before the form is read, so other users get an
        /// ArgumentException and nothing changes. The IDs are parsed as in
        /// UpdateGalleryAuditingStatus and flagged with true.
        /// </summary>
        public ActionResult SetEssential(string returnUrl)
        {
            // This action has no verb attribute, so it answers any HTTP verb. The permission check
            // is its only gate here.
            if (!CurrentUser.IsContentAdministrator)
            {
                throw new ArgumentException("只有管理员才有设置精华的权限！");
            }
            var checkboxgrpval = Request.Form["CheckBoxGroup"];
            if (!string.IsNullOrEmpty(checkboxgrpval))
            {
                string[] galleryID = checkboxgrpval.Split(',');
                if (galleryID != null && galleryID.Length > 0)
                {
                    List<int> _threadIDs = new List<int>();
                    foreach (string _galleryID in galleryID)
                    {
                        try
                        {
                            int _threadID = int.Parse(_galleryID);
                            _threadIDs.Add(_threadID);
                        }
                        catch
                        {
                        }
                    }

                    Photos.SetEssential(_threadIDs, true);

                    TempData["StatusMessageType"] = StatusMessageType.Success;
                    TempData["StatusMessageContent"] = "相册图片批量设置精华成功";
                }
            }
            else
            {
                TempData["StatusMessageType"] = StatusMessageType.Error;
                TempData["StatusMessageContent"] = "请选中要操作的相册图片";
            }
            return Redirect(returnUrl);
        }

        /// <summary>
        /// Mirror of SetEssential. It has the same administrator check and parsing, but passes
        /// false to clear the flag.
        /// </summary>
        public ActionResult CancelEssential(string returnUrl)
        {
            if (!CurrentUser.IsContentAdministrator)
            {
                throw new ArgumentException("只有管理员才有取消精华的权限！");
            }

            var checkboxgrpval = Request.Form["CheckBoxGroup"];
            if (!string.IsNullOrEmpty(checkboxgrpval))
            {
                string[] galleryID = checkboxgrpval.Split(',');
                if (galleryID != null && galleryID.Length > 0)
                {
                    List<int> _threadIDs = new List<int>();
                    foreach (string _galleryID in galleryID)
                    {
                        try
                        {
                            int _threadID = int.Parse(_galleryID);
                            _threadIDs.Add(_threadID);
                        }
                        catch
                        {
                        }
                    }

                    Photos.SetEssential(_threadIDs, false);

                    TempData["StatusMessageType"] = StatusMessageType.Success;
                    TempData["StatusMessageContent"] = "相册图片批量取消精华成功";
                }
            }
            else
            {
                TempData["StatusMessageType"] = StatusMessageType.Error;
                TempData["StatusMessageContent"] = "请选中要操作的相册图片";
            }
            return Redirect(returnUrl);
        }

        /// <summary>
        /// Marks the selected photos sticky with topSpecialOrder. Unlike the essential actions, it
        /// makes no administrator check of its own.
        /// </summary>
        public ActionResult SetTop(string returnUrl)
        {

            var checkboxgrpval = Request.Form["CheckBoxGroup"];
            if (!string.IsNullOrEmpty(checkboxgrpval))
            {
                string[] galleryID = checkboxgrpval.Split(',');
                if (galleryID != null && galleryID.Length > 0)
                {
                    List<int> _threadIDs = new List<int>();
                    foreach (string _galleryID in galleryID)
                    {
                        try
                        {
                            int _threadID = int.Parse(_galleryID);
                            _threadIDs.Add(_threadID);
                        }
                        catch
                        {
                        }
                    }

                    Photos.SetSticky(_threadIDs, topSpecialOrder);

                    TempData["StatusMessageType"] = StatusMessageType.Success;
                    TempData["StatusMessageContent"] = "相册图片批量设置置顶成功";
                }
            }
            else
            {
                TempData["StatusMessageType"] = StatusMessageType.Error;
                TempData["StatusMessageContent"] = "请选中要操作的相册图片";
            }
            return Redirect(returnUrl);
        }

        /// <summary>
        /// Clears stickiness by passing an order of 0 to SetSticky. The ID parsing is the same as
        /// in SetTop.
        /// </summary>
        public ActionResult CancelTop(string returnUrl)
        {
            var checkboxgrpval = Request.Form["CheckBoxGroup"];
            if (!string.IsNullOrEmpty(checkboxgrpval))
            {
                string[] galleryID = checkboxgrpval.Split(',');
                if (galleryID != null && galleryID.Length > 0)
                {
                    List<int> _threadIDs = new List<int>();
                    foreach (string _galleryID in galleryID)
                    {
                        try
                        {
                            int _threadID = int.Parse(_galleryID);
                            _threadIDs.Add(_threadID);
                        }
                        catch
                        {
                        }
                    }

                    Photos.SetSticky(_threadIDs, 0);

                    TempData["StatusMessageType"] = StatusMessageType.Success;
                    TempData["StatusMessageContent"] = "相册图片批量取消置顶成功";
                }
            }
            else
            {
                TempData["StatusMessageType"] = StatusMessageType.Error;
                TempData["StatusMessageContent"] = "请选中要操作的相册图片";
            }
            return Redirect(returnUrl);
        }

        /// <summary>
        /// Same filter resolution as ListGalleries, but the starting value here is Normal, not
        /// NotNormal.
        /// </summary>
        public ActionResult ListGalleryComments(AuditingStatusesForDisplay? status, int? pageIndex)
        {

            SetPageTitle("相册管理");
            ViewData["status"] = AuditingStatusesForDisplay.Normal;
            if (status.HasValue)
                ViewData["status"] = status.Value;
            int selectStatuses = Request.QueryString.GetInt("SelectStatuses", -1);
            if (selectStatuses > 0)
                ViewData["status"] = (AuditingStatusesForDisplay)selectStatuses;

            return View("Pages/Gallery/ManageGalleryComments.aspx");
        }

        /// <summary>
        /// Returns one page of 17 comments, newest first. A missing or non-positive pageIndex
        /// becomes 0 here, not 1 as in the photo list. With no bound status, the query falls back
        /// to NotNormal, not the page's Normal default.
        /// </summary>
        public ActionResult Control_ListGalleryComments(AuditingStatusesForDisplay? status, int? pageIndex)
        {
            int pagesize = 17;

            PhotoCommentQuery query = new PhotoCommentQuery();
            query.PageSize = pagesize;
            query.SortBy = GalleryCommentsSortBy.CreatedTime;
            query.SortOrder = SortOrder.Descending;
            if (pageIndex != null && pageIndex.Value > 0)
                query.PageIndex = pageIndex.Value;
            else
                query.PageIndex = 0;
            if (status != null)
                query.AuditingStatusForDisplay = status.Value;
            else
                query.AuditingStatusForDisplay = AuditingStatusesForDisplay.NotNormal;
            query.UserID = Request.QueryString.GetInt("CommentUserID", -1);
            query.BodyKeywords = Request.QueryString.GetString("CommentKeyWords", string.Empty).Trim();
            // Turns paging on explicitly, so PageIndex and PageSize take effect.
            query.EnablePaging = true;
            PagingDataSet<PhotoComment> _galleryComments = PhotoComments.GetComments(query, false);
            return PartialView("Controls/Gallery/ListGalleryComments.ascx", _galleryComments);
        }

        /// <summary>
        /// Each checkbox value may hold colon-separated parts. Only the part before the first colon
        /// is parsed and collected, so "7:42" contributes 7. A value with no colon is parsed whole.
        /// Entries that fail to parse are dropped.
        /// </summary>
        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult UpdateCommentAuditingStatus(string returnUrl, AuditingStatuses auditingStatus)
        {
            var checkboxgrpval = Request.Form["CheckBoxGroup"];
            if (!string.IsNullOrEmpty(checkboxgrpval))
            {
                string[] galleryID = checkboxgrpval.Split(',');
                if (galleryID != null && galleryID.Length > 0)
                {
                    List<int> _threadIDs = new List<int>();
                    foreach (string _galleryID in galleryID)
                    {
                        try
                        {
                            string[] ids = _galleryID.Split(':');
                            int _threadID = int.Parse(ids[0]);
                            _threadIDs.Add(_threadID);
                        }
                        catch
                        {
                        }
                    }

                    PhotoComments.UpdateAuditingStatus(_threadIDs, auditingStatus);
                    TempData["StatusMessageType"] = StatusMessageType.Success;
                    TempData["StatusMessageContent"] = "图片评论批量操作成功";
                }
            }
            else
            {
                TempData["StatusMessageType"] = StatusMessageType.Error;
                TempData["StatusMessageContent"] = "请选中要操作的图片评论";
            }
            return Redirect(returnUrl);
        }

        /// <summary>
        /// Each checkbox value is split on ':' into an application ID and a comment ID. Both must
        /// parse and be greater than 0, and then the comment is deleted on its own call. For
        /// example, "5:42" calls DeleteComment(42, 5, true). Entries that fail these checks are
        /// skipped, but the success message is still set.
        /// </summary>
        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult DeleteGalleryComments(string returnUrl)
        {
            var checkboxgrpval = Request.Form["CheckBoxGroup"];
            if (!string.IsNullOrEmpty(checkboxgrpval))
            {
                string[] galleryID = checkboxgrpval.Split(',');
                if (galleryID != null && galleryID.Length > 0)
                {
                    int _applicationID,_commentID;
                    foreach (string _galleryID in galleryID)
                    {
                        string[] ids = _galleryID.Split(':');
                        if (int.TryParse(ids[0], out _applicationID)
                            && int.TryParse(ids[1], out _commentID))
                        {
                            if (_applicationID > 0 && _commentID > 0)
                                PhotoComments.DeleteComment(_commentID, _applicationID, true);
                        }
                    }
                    TempData["StatusMessageType"] = StatusMessageType.Success;
                    TempData["StatusMessageContent"] = "图片评论批量删除成功";
                }
            }
            else
            {
                TempData["StatusMessageType"] = StatusMessageType.Error;
                TempData["StatusMessageContent"] = "请选中要删除的图片评论";
            }
            return Redirect(returnUrl);
        }

        /// <summary>
        /// The view receives the configured site category level minus one. A configured level of 3
        /// gives a depth of 2.
        /// </summary>
        [AcceptVerbs(HttpVerbs.Get)]
        public ActionResult GalleryCategories()
        {
            SetPageTitle("相册管理");
            ViewData["SiteCategoryDepth"] = GalleryConfiguration.Instance().SiteCategoryLevel - 1;
            return View("Pages/Gallery/ManageGalleryCategories.aspx");
        }

        /// <summary>
        /// Request["CheckBoxGroup"] searches the query string, form, cookies and server variables
        /// in turn. An empty selection returns the partial with an error message and no model.
        /// Otherwise the raw comma string is kept for the form to post back, and the model is every
        /// site category of the gallery application.
        /// </summary>
        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult Control_SetSiteCategories()
        {
            string checkBoxGroup = Request["CheckBoxGroup"];
            if (!string.IsNullOrEmpty(checkBoxGroup))
            {
                ViewData["ListThreadID"] = checkBoxGroup;
            }
            else
            {
                ViewData["StatusMessageType"] = StatusMessageType.Error;
                ViewData["StatusMessageContent"] = "请选中要操作的图片";
                return PartialView("Controls/Gallery/SetSiteCategories.ascx");
            }
            List<SiteCategory> siteCategory = SiteCategories.Instance(GalleryConfiguration.Instance().ApplicationID).GetAll();
            return PartialView("Controls/Gallery/SetSiteCategories.ascx", siteCategory);
        }


        /// <summary>
        /// Second step of category assignment. The comma string from Control_SetSiteCategories is
        /// parsed with the same try/catch pattern as the batch actions. The target category comes
        /// from the toCategoryID form field. A value of 0 or below produces a hint and skips the
        /// update.
        /// </summary>
        public ActionResult Control_UpdateSiteCategories(string selectedThreadIDsString)
        {

            string[] galleryIDs = selectedThreadIDsString.Split(',');
                if (galleryIDs != null && galleryIDs.Length > 0)
                {
                    List<int> _threadIDs = new List<int>();
                    foreach (string _boardID in galleryIDs)
                    {
                        try
                        {
                            int _threadID = int.Parse(_boardID);
                            _threadIDs.Add(_threadID);
                        }
                        catch
                        {
                        }
                    }
                    int categoryID = Request.Form.GetInt("toCategoryID", -1);
                    if (categoryID > 0)
                    {
                        Photos.UpdatePhotosSiteCategory(_threadIDs, categoryID);
                        ViewData["StatusMessageType"] = StatusMessageType.Success;
                        ViewData["StatusMessageContent"] = "图片设置站点类别批量操作成功";
                    }
                    else
                    {
                        ViewData["StatusMessageType"] = StatusMessageType.Hint;
                        ViewData["StatusMessageContent"] = "图片设置站点类别操作失败，请选择一个站点类别";
                    }
                }
            // Stored again on every path, so a retry after the hint message still carries the
            // original selection. The category list is reloaded for the same partial.
            ViewData["ListThreadID"] = selectedThreadIDsString;
            List<SiteCategory> siteCategory = SiteCategories.Instance(GalleryConfiguration.Instance().ApplicationID).GetAll();
            return PartialView("Controls/Gallery/SetSiteCategories.ascx", siteCategory);
        }
    }
}

/*
 * Serves the admin pages for events and for the photos, photo comments and posts attached to them.
 * List actions read their filters from the route and query string. They fill a paging data set
 * through the EventThreads, EventPhotos, EventPhotoComments or EventPosts helpers and render an
 * .aspx view inside the event master page. Search actions take a POST, copy the form fields into
 * route values and redirect to the matching list action, so the filters end up in a GET URL that
 * can be paged and bookmarked. Batch actions split a comma-joined checkbox field into IDs, call a
 * helper, leave a status message in TempData and return through RedirectToLocal.
 */
using System;
using System.Collections.Generic;
using DalroNia.Framework;
using DalroNia.Club;

using System.Web.Mvc;
using System.Web.Routing;

using DalroNia.Common;
using DalroNia.Common.Controllers;
using DalroNia.Web;
using DalroNia.Utils;
using DalroNia.Configuration;
using DalroNia.Application;


namespace DalroNia.Event.Controllers
{
	/// <summary>
	/// Both attributes apply to every action below. The URL helper calls in GetManageableCounts
	/// refer to this class as controller "ManageEvent", following the MVC convention of dropping
	/// the Controller suffix.
	/// </summary>
	[HttpCompress]
    [ManageAuthorize]
	public class ManageEventController : ManageControllerBase
	{
        #region 查看活动

        /// <summary>
        /// The sort defaults are set before ConvertFromQueryString, so anything that call reads
        /// from the request is applied on top of them. The auditing status and IsPublic are
        /// assigned after it, so these two always take the values below.
        /// </summary>
        [AcceptVerbs(HttpVerbs.Get)]
        public ActionResult ManageEvents(AuditingStatusesForDisplay? auditingStatusForDisplay)
        {
            this.SetPageTitle("管理活动");
            EventThreadFullQuery query = new EventThreadFullQuery();
            query.SortBy = EventThreadSortBy.EditTime;
            query.SortOrder = SortOrder.Descending;
            query.ConvertFromQueryString(Request);
            // When no status is passed the list falls back to events waiting for audit; for
            // example, a bare /ManageEvents shows the WaitingAuditing queue.
            query.AuditingStatusForDisplay = auditingStatusForDisplay.HasValue ? auditingStatusForDisplay.Value : AuditingStatusesForDisplay.WaitingAuditing;
            query.IsPublic = null;

            // The page size is fixed at 20, and PageIndex defaults to 1 when it is absent or
            // unreadable.
            PagingDataSet<EventThread> pds = EventThreads.GetThreadsForSearch(query, 20, Request.QueryString.GetInt("PageIndex", 1));
            // Maps EventID to category name for the view. An event whose category cannot be found
            // still gets an entry, an empty string, so the view can index every record on the page
            // without a missing-key exception.
            Dictionary<int, string> siteCategories = new Dictionary<int, string>();
            foreach (EventThread e in pds.Records)
            {
                // Makes one category lookup per record, so at most 20 per page.
                SiteCategory sc = SiteCategories.Instance(ApplicationIDs.Instance().Event()).Get(e.SiteCategoryID);
                if (sc != null)
                    siteCategories[e.EventID] = sc.CategoryName;
                else
                    siteCategories[e.EventID] = String.Empty;
            }

            this.ViewData["EventSiteCategories"] = siteCategories;
            // Derived as the configured level minus one; a SiteCategoryLevel of 3 gives a depth of
            // 2.
            this.ViewData["SiteCategoryDepth"] = EventConfiguration.Instance().SiteCategoryLevel - 1;
            // Stores the argument as received. This is null when the request carried no status,
            // unlike the defaulted value that the query above uses.
            this.ViewData["AuditingStatusForDisplay"] = auditingStatusForDisplay;

            return View("Pages/Events/ManageEvents.aspx", "Masters/Event.master", pds);
        }

        /// <summary>
        /// Forms the POST half of post-redirect-get. Each form value becomes a route value, and
        /// RedirectToAction emits any key that is not a route parameter as a query-string parameter
        /// on the ManageEvents URL. A missing numeric field is sent as -1, a missing sort field as
        /// 1, and missing text as empty.
        /// </summary>
        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult SearchEvents(AuditingStatusesForDisplay auditingStatusForDisplay)
        {
            // Only the event name is trimmed; the area code is passed on exactly as posted.
            string keywords = Request.Form.GetString("EventName", String.Empty).Trim();
            int siteCategoryID = Request.Form.GetInt("SiteCategoryID", -1);
            string areaCode = Request.Form.GetString("AreaCode", String.Empty);
            int userID = Request.Form.GetInt("UserID", -1);
            int status = Request.Form.GetInt("Status", -1);
            int sortBy = Request.Form.GetInt("SortBy", 1);
            int sortOrder = Request.Form.GetInt("SortOrder", 1);

            RouteValueDictionary rvd = new RouteValueDictionary();
            rvd.Add("auditingStatusForDisplay", auditingStatusForDisplay);
            rvd.Add("Keyword", keywords);
            rvd.Add("siteCategoryID", siteCategoryID);
            rvd.Add("areaCode", areaCode);
            rvd.Add("userID", userID);
            rvd.Add("status", status);
            rvd.Add("sortBy", sortBy);
            rvd.Add("sortOrder", sortOrder);

            return RedirectToAction("ManageEvents", rvd);
        }

        #endregion

        #region 管理活动

        /// <summary>
        /// 审核活动
        /// </summary>
        /// <param name="isPass">是否同意发布</param>
        /// <param name="returnUrl"></param>
        /// <returns></returns>
        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult SetEventAuditingStatus(bool isPass,string returnUrl)
        {
            // The checked boxes post one comma-joined string; for example, "12,15,0" gives IDs 12
            // and 15, because the eid > 0 test drops 0. A non-numeric entry makes int.Parse throw,
            // and nothing here catches it. When no box is checked the field is empty, and the
            // action redirects without setting any status message.
            string postGroup = Request.Form["ManageEventsCheckBoxGroup"];
            if (!string.IsNullOrEmpty(postGroup))
            {
                string[] post = postGroup.Split(',');
                if (post != null && post.Length > 0)
                {
                    //将文本形式的id转换成整型数字保存到List<int>中
                    List<int> eventIDs = new List<int>();
                    foreach (string id in post)
                    {
                        int eid = int.Parse(id);
                        if (eid > 0)
                            eventIDs.Add(eid);
                    }
                    //判断是否审核通过
                    if (isPass)
                        EventThreads.UpdateEventAuditingStatus(eventIDs, AuditingStatuses.Passed);
                    else
                        EventThreads.UpdateEventAuditingStatus(eventIDs, AuditingStatuses.None);

                    TempData["StatusMessageType"] = StatusMessageType.Success;
                    TempData["StatusMessageContent"] = "批量审核活动操作成功";
                }
                else
                {
                    TempData["StatusMessageType"] = StatusMessageType.Error;
                    TempData["StatusMessageContent"] = "请选中要审核的活动";
                }
            }
            // Goes back to the caller's page only when returnUrl passes IsLocalUrl; otherwise it
            // goes to the ManageEvents list.
            return RedirectToLocal(returnUrl, "ManageEvents");
        }

        /// <summary>
        /// 删除活动
        /// </summary>
        /// <param name="returnUrl"></param>
        /// <returns></returns>
        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult DeleteEvents(string returnUrl)
        {
            //取得选中的多个id
            string delGroup = Request.Form["ManageEventsCheckBoxGroup"];
            // Each ID is deleted by its own call, in the order posted. Entries of 0 or less are
            // skipped, and a non-numeric entry makes int.Parse throw, which stops the loop after
            // the deletions already made. An empty field sets the error message instead.
            if (!string.IsNullOrEmpty(delGroup))
            {
                string[] del = delGroup.Split(',');
                if (del!=null&&del.Length>0)
                {
                    foreach (string id in del)
                    {
                        int eid = int.Parse(id);
                        if (eid>0)
                        {
                            //删除选中的活动
                            EventThreads.DeleteEvent(eid);
                        }
                    }
                    TempData["StatusMessageType"] = StatusMessageType.Success;
                    TempData["StatusMessageContent"] = "批量删除操作成功";
                }
            }
            else
            {
                TempData["StatusMessageType"] = StatusMessageType.Error;
                TempData["StatusMessageContent"] = "请选中要删除的活动";
            }
            return RedirectToLocal(returnUrl, "ManageEvents");
        }

        /// <summary>
        /// 删除单个活动
        /// </summary>
        /// <param name="eventID"></param>
        /// <param name="returnUrl"></param>
        /// <returns></returns>
        [AcceptVerbs(HttpVerbs.Get)]
        public ActionResult DeleteEvent(int eventID, string returnUrl)
        {
            // An unknown ID throws ArgumentException here, before the try block. It therefore
            // propagates instead of being turned into the error message below.
            EventThread e = EventThreads.GetEvent(eventID, true);

            if (e == null)
                throw new ArgumentException(string.Format("不存在EventID为{0}的活动", eventID));

            // Any exception from DeleteEvent is caught and turned into an error status message,
            // and the redirect still happens.
            try
            {
                EventThreads.DeleteEvent(eventID);
                TempData["StatusMessageType"] = StatusMessageType.Success;
                TempData["StatusMessageContent"] = "删除活动操作成功";
            }
            catch (Exception)
            {
                TempData["StatusMessageType"] = StatusMessageType.Error;
                TempData["StatusMessageContent"] = "删除活动操作失败，请与管理员联系";
            }

            return RedirectToLocal(returnUrl, "ManageEvents");
        }

        #endregion

        #region 类别管理      
        /// <summary>
        /// 管理活动类别
        /// </summary>
        /// <returns></returns>
        [AcceptVerbs(HttpVerbs.Get)]
        public ActionResult ManageEventCategories()
        {
            // Renders the category page with no model. Only the depth value is passed, computed as
            // in ManageEvents.
            this.SetPageTitle("管理活动类别");

            this.ViewData["SiteCategoryDepth"] = EventConfiguration.Instance().SiteCategoryLevel - 1;

            return View("Pages/Events/ManageEventCategories.aspx", "Masters/Event.master");
        }

        #endregion

        #region 管理活动图片

        /// <summary>
        /// This action has no AcceptVerbs attribute, so it answers any HTTP verb. The userID and
        /// subjectKeywords query names match the route values that SearchEventPhotos sends. A
        /// missing userID reads as -1, and missing keywords read as empty.
        /// </summary>
        public ActionResult ManageEventPhotos(AuditingStatusesForDisplay? auditingStatusForDisplay, int? pageIndex)
        {
            this.SetPageTitle("管理活动照片");

            int userID = Request.QueryString.Get<int>("userID", -1);

            string keywords = Request.QueryString.GetString("subjectKeywords", string.Empty).Trim();

            // A null status is replaced by WaitingAuditing for both the query and the view. Pages
            // hold 10 photos, and the page index defaults to 1.
            PagingDataSet<EventPhoto> childrenEventPhotos = EventPhotos.GetEventPhotosForAdmin(userID, keywords,
                auditingStatusForDisplay.HasValue ? auditingStatusForDisplay : AuditingStatusesForDisplay.WaitingAuditing, 10, pageIndex.HasValue ? pageIndex.Value : 1);

            this.ViewData["AuditingStatusForDisplay"] = auditingStatusForDisplay.HasValue ? auditingStatusForDisplay : AuditingStatusesForDisplay.WaitingAuditing;

            return View("Pages/Events/ManageEventPhotos.aspx", "Masters/Event.master", childrenEventPhotos);
        }

        /// <summary>
        /// Checks existence first, so a missing photo throws ArgumentException before anything is
        /// deleted. No status message is set on success.
        /// </summary>
        [AcceptVerbs(HttpVerbs.Get)]
        public ActionResult DeleteEventPhoto(int attachmentID, string returnUrl)
        {
            EventPhoto ep = EventPhotos.GetEventPhoto(attachmentID, true);

            if (ep == null)
                throw new ArgumentException(string.Format("attachmentID为{0}的图片不存在", attachmentID));

            EventPhotos.DeleteEventPhoto(attachmentID);

            return RedirectToLocal(returnUrl, "ManageEventPhotos");
        }

        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult DeleteEventPhotos(string returnUrl)
        {
            // Each ID is parsed, looked up and deleted inside its own try block. A non-numeric,
            // unknown or failing entry is therefore skipped silently and the rest still run. For
            // example, "3,x,5" deletes 3 and 5. The success message is set however many entries
            // were skipped.
            string additional = Request.Form["CheckBoxGroup"];
            if (!string.IsNullOrEmpty(additional))
            {
                string[] ids = additional.Split(',');
                if (ids != null && ids.Length > 0)
                {
                    foreach (string id in ids)
                    {
                        try
                        {
                            int attachmentID = int.Parse(id);
                            EventPhoto photo = EventPhotos.GetEventPhoto(attachmentID, true);
                            if (photo != null)
                                EventPhotos.DeleteEventPhoto(attachmentID);
                        }
                        catch { }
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
            return RedirectToLocal(returnUrl, "ManageEventPhotos");
        }

        /// <summary>
        /// The target status is bound from the request as an AuditingStatuses value, not chosen by
        /// a bool. Non-numeric entries are dropped by the empty catch, and every ID that parses,
        /// including 0, is passed to the update.
        /// </summary>
        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult UpdateEventPhotoAuditingStatuses(string returnUrl, AuditingStatuses auditingStatus)
        {
            string photoGroup = Request.Form["CheckBoxGroup"];
            if (!string.IsNullOrEmpty(photoGroup))
            {
                string[] photos = photoGroup.Split(',');
                if (photos != null && photos.Length > 0)
                {
                    List<int> attachmentIDs = new List<int>();
                    foreach (string id in photos)
                    {
                        try
                        {
                            attachmentIDs.Add(int.Parse(id));
                        }
                        catch { }
                    }

                    // A failure in the batch update becomes an error message instead of an
                    // exception.
                    try
                    {
                        EventPhotos.UpdateEventPhotoAuditingStatus(attachmentIDs, auditingStatus);
                        TempData["StatusMessageType"] = StatusMessageType.Success;
                        TempData["StatusMessageContent"] = "图片批量操作成功";
                    }
                    catch
                    {
                        TempData["StatusMessageType"] = StatusMessageType.Error;
                        TempData["StatusMessageContent"] = "图片批量操作失败";
                    }
                }
            }
            else
            {
                TempData["StatusMessageType"] = StatusMessageType.Error;
                TempData["StatusMessageContent"] = "请选中要操作的图片";
            }
            return RedirectToLocal(returnUrl, "ManageEventPhotos");
        }

        #endregion

        #region 管理活动图片搜索

        /// <summary>
        /// Redirects to ManageEventPhotos with the filters as route values. A missing userID is
        /// sent as 0 here, whereas ManageEventPhotos reads a missing userID as -1.
        /// </summary>
        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult SearchEventPhotos(AuditingStatusesForDisplay? auditingStatusForDisplay)
        {
            this.SetPageTitle("搜索活动留言");

            string keywords = Request.Form.GetString("subjectKeywords", string.Empty).Trim();
            int owner = Request.Form.GetInt("userID", 0);

            RouteValueDictionary rvd = new RouteValueDictionary();
            rvd.Add("auditingStatusForDisplay", auditingStatusForDisplay);
            rvd.Add("subjectKeywords", keywords);
            rvd.Add("userID", owner);

            return RedirectToAction("ManageEventPhotos", rvd);
        }

        #endregion

        #region 照片评论管理

        /// <summary>
        /// Accepts any HTTP verb, like ManageEventPhotos. The view status is first set from the
        /// bound argument, defaulting to WaitingAuditing. It is then replaced by the
        /// AuditingStatusForDisplay query value cast straight to the enum whenever GetInt yields a
        /// positive number. The comment query below still uses only the bound argument.
        /// </summary>
        public ActionResult ManageEventPhotosComments(AuditingStatusesForDisplay? auditingStatusForDisplay, int? pageIndex)
        {
            this.SetPageTitle("管理活动照片评论");

            int userID = Request.QueryString.Get<int>("userID", -1);
            string keywords = Request.QueryString.GetString("Keyword", string.Empty).Trim();

            this.ViewData["AuditingStatusForDisplay"] = auditingStatusForDisplay.HasValue ? auditingStatusForDisplay : AuditingStatusesForDisplay.WaitingAuditing;
            int status = Request.QueryString.GetInt("AuditingStatusForDisplay", -1);
            if (status > 0)
                this.ViewData["AuditingStatusForDisplay"] = (AuditingStatusesForDisplay)status;

            // Pages hold 30 comments, and the page index defaults to 1.
            PagingDataSet<EventPhotoComment> childrenEventPhotosComments = EventPhotoComments.GetEventPhotoCommentsForAdmin(
                userID, keywords, auditingStatusForDisplay.HasValue ? auditingStatusForDisplay : AuditingStatusesForDisplay.WaitingAuditing, 30,
                pageIndex.HasValue ? pageIndex.Value : 1);

            return View("Pages/Events/ManageEventPhotoComments.aspx", "Masters/Event.master", childrenEventPhotosComments);
        }

        /// <summary>
        /// 删除单个照片评论
        /// </summary>
        /// <returns></returns>
        [AcceptVerbs(HttpVerbs.Get)]
        public ActionResult DeleteEventPhotoComment(int commentID, string returnUrl)
        {
            // An unknown commentID throws ArgumentException here, so nothing is deleted and no
            // status message is set.
            EventPhotoComment ep = EventPhotoComments.GetEventPhotoComment(commentID, true);

            if (ep == null)
                throw new ArgumentException(string.Format("commentID为{0}的照片评论不存在", commentID));

            //删除照片评论
            EventPhotoComments.DeleteEventPhotoComment(commentID);

            TempData["StatusMessageType"] = StatusMessageType.Success;
            TempData["StatusMessageContent"] = "删除成功！";

            return RedirectToLocal(returnUrl, "ManageEventPhotosComments");
        }

        /// <summary>
        /// 批量删除照片评论
        /// </summary>
        /// <returns></returns>
        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult DeleteEventPhotoComments(string returnUrl)
        {
            // The form field is read through GetString twice, once for the empty test and once for
            // the split. int.TryParse writes 0 into commentID when it fails, so a bad entry never
            // reuses the previous ID. For example, "12,x,15" deletes 12 and 15 only.
            string[] delCommentIDs = null;

            if (!string.IsNullOrEmpty(Request.Form.GetString("CheckBoxGroup", string.Empty)))
            {
                delCommentIDs = Request.Form.GetString("CheckBoxGroup", string.Empty).Split(',');
                if (delCommentIDs != null && delCommentIDs.Length > 0)
                {
                    int commentID = 0;
                    foreach (string id in delCommentIDs)
                    {
                        int.TryParse(id, out commentID);
                        if (commentID > 0)
                            EventPhotoComments.DeleteEventPhotoComment(commentID);
                    }
                    TempData["StatusMessageType"] = StatusMessageType.Success;
                    TempData["StatusMessageContent"] = "照片评论批量删除成功";
                }
            }
            else
            {
                TempData["StatusMessageType"] = StatusMessageType.Error;
                TempData["StatusMessageContent"] = "请选中要删除的照片评论";
            }
            return RedirectToLocal(returnUrl, "ManageEventPhotosComments");
        }

        //批量修改活动照片评论为审核通过或未审核状态
        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult SetEventPhotoCommentsAuditingStatus(bool isPass, string returnUrl)
        {
            // Follows the same flow as SetEventAuditingStatus, applied to photo comments.
            // int.Parse throws on a non-numeric entry, IDs of 0 or less are dropped, isPass picks
            // Passed or None, and an empty field redirects without a message.
            string additional = Request.Form["CheckBoxGroup"];
            if (!string.IsNullOrEmpty(additional))
            {
                string[] photoComments = additional.Split(',');
                if (photoComments != null && photoComments.Length > 0)
                {
                    //将文本形式的id转换成整型数字保存到List<int>中
                    List<int> commentIDs = new List<int>();
                    foreach (string id in photoComments)
                    {
                        int eid = int.Parse(id);
                        if (eid > 0)
                            commentIDs.Add(eid);
                    }
                    //判断是否审核通过
                    if (isPass)
                        EventPhotoComments.UpdateEventPhotoCommentAuditingStatus(commentIDs, AuditingStatuses.Passed);
                    else
                        EventPhotoComments.UpdateEventPhotoCommentAuditingStatus(commentIDs, AuditingStatuses.None);


                    TempData["StatusMessageType"] = StatusMessageType.Success;
                    TempData["StatusMessageContent"] = "批量审核活动照片评论操作成功";
                }
                else
                {
                    TempData["StatusMessageType"] = StatusMessageType.Error;
                    TempData["StatusMessageContent"] = "请选中要审核的活动照片评论";
                }
            }
            return RedirectToLocal(returnUrl, "ManageEventPhotosComments");
        }

        #endregion

        #region 活动的留言管理

        /// <summary>
        /// The userID and bodyKeywords query names match the route values that SearchEventPosts
        /// sends. Pages hold 15 posts, and a missing status means WaitingAuditing.
        /// </summary>
        [AcceptVerbs(HttpVerbs.Get)]
        public ActionResult ManageEventPosts(AuditingStatusesForDisplay? auditingStatusForDisplay, int? pageIndex)
        {
            this.SetPageTitle("管理活动留言");

            int userID = Request.QueryString.Get<int>("userID", -1);

            string keywords = Request.QueryString.Get<string>("bodyKeywords", string.Empty).Trim();

            PagingDataSet<EventPost> childrenEventPosts =
                EventPosts.GetEventPostsForAdmin(userID, keywords, auditingStatusForDisplay.HasValue ? auditingStatusForDisplay : AuditingStatusesForDisplay.WaitingAuditing, 15,
                pageIndex.HasValue ? pageIndex.Value : 1);

            // Holds the defaulted, non-null status under a lower-case key.
            this.ViewData["auditingStatusForDisplay"] = auditingStatusForDisplay.HasValue ? auditingStatusForDisplay.Value : AuditingStatusesForDisplay.WaitingAuditing;

            return View("Pages/Events/ManageEventPosts.aspx", "Masters/Event.master", childrenEventPosts);
        }

        /// <summary>
        /// 删除单个活动留言
        /// </summary>
        /// <returns></returns>
        [AcceptVerbs(HttpVerbs.Get)]
        public ActionResult DeleteEventPost(int postID, string returnUrl)
        {
            // An unknown postID throws ArgumentException before anything is deleted.
            EventPost ep = EventPosts.GetEventPost(postID, true);

            if (ep == null)
                throw new ArgumentException(string.Format("postID为{0}的留言不存在", postID));

            EventPosts.DeleteEventPost(postID);

            TempData["StatusMessageType"] = StatusMessageType.Success;
            TempData["StatusMessageContent"] = "删除成功！";

            return RedirectToLocal(returnUrl, "ManageEventPosts");
        }

        /// <summary>
        /// 批量删除活动留言
        /// </summary>
        /// <returns></returns>
        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult DeleteEventPosts(string returnUrl)
        {
            // Uses the same TryParse pattern as DeleteEventPhotoComments: entries that fail to
            // parse become 0 and are skipped, and each remaining ID is deleted with its own call.
            string[] delPostIDs = null;
            if (!string.IsNullOrEmpty(Request.Form.GetString("CheckBoxGroup", string.Empty)))
            {
                delPostIDs = Request.Form.GetString("CheckBoxGroup", string.Empty).Split(',');
                if (delPostIDs != null && delPostIDs.Length > 0)
                {
                    int postID = 0;
                    foreach (string id in delPostIDs)
                    {
                        int.TryParse(id, out postID);
                        if (postID > 0)
                            EventPosts.DeleteEventPost(postID);
                    }
                    TempData["StatusMessageType"] = StatusMessageType.Success;
                    TempData["StatusMessageContent"] = "留言批量删除成功";
                }
            }
            else
            {
                TempData["StatusMessageType"] = StatusMessageType.Error;
                TempData["StatusMessageContent"] = "请选中要删除的留言";
            }
            return RedirectToLocal(returnUrl, "ManageEventPosts");
        }

        /// <summary>
        /// 批量修改活动留言为审核通过或未审核状态
        /// </summary>
        /// <returns></returns>
        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult UpdateEventPostAuditingStatuses(string returnUrl, AuditingStatuses auditingStatus)
        {
            // IDs pass through TryParse and the > 0 filter, so "4,abc,-1,9" yields [4, 9]. The
            // target status is bound from the request.
            string[] modPostIDs = null;
            if (!string.IsNullOrEmpty(Request.Form.GetString("CheckBoxGroup", string.Empty)))
            {
                modPostIDs = Request.Form.GetString("CheckBoxGroup", string.Empty).Split(',');
                if (modPostIDs != null && modPostIDs.Length > 0)
                {
                    //将文本形式的id转换成整型数字保存到List<int>中
                    List<int> postIDs = new List<int>();
                    int postID = 0;
                    foreach (string modpostId in modPostIDs)
                    {
                        int.TryParse(modpostId, out postID);
                        if (postID > 0)
                            postIDs.Add(postID);
                    }

                    // A failure in the batch update is caught and reported as an error message.
                    try
                    {
                        EventPosts.UpdateEventPostAuditingStatus(postIDs, auditingStatus);
                        TempData["StatusMessageType"] = StatusMessageType.Success;
                        TempData["StatusMessageContent"] = "审核状态批量操作成功";
                    }
                    catch
                    {
                        TempData["StatusMessageType"] = StatusMessageType.Error;
                        TempData["StatusMessageContent"] = "审核状态批量操作失败";
                    }
                }
            }
            else
            {
                TempData["StatusMessageType"] = StatusMessageType.Error;
                TempData["StatusMessageContent"] = "请选中要操作的项";
            }
            return RedirectToLocal(returnUrl, "ManageEventPosts");
        }        

        #endregion 

        #region 活动留言搜索

        /// <summary>
        /// Redirects to ManageEventPosts with the filters as route values. A missing userID is sent
        /// as 0.
        /// </summary>
        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult SearchEventPosts(AuditingStatusesForDisplay? auditingStatusForDisplay)
        {
            this.SetPageTitle("搜索活动留言");

            string keywords = Request.Form.GetString("bodyKeywords", string.Empty).Trim();
            int owner = Request.Form.GetInt("userID", 0);

            RouteValueDictionary rvd = new RouteValueDictionary();

            rvd.Add("auditingStatusForDisplay", auditingStatusForDisplay);
            rvd.Add("bodyKeywords", keywords);
            rvd.Add("userID", owner);

            return RedirectToAction("ManageEventPosts", rvd);
        }
        #endregion       

        #region 用户管理中心
        /// <summary>
        /// 用户管理中心数据的JSON格式返回
        /// </summary>
        /// <returns></returns>
        public JsonResult GetManageableCounts()
        {
            // Builds the dashboard list in a fixed order: new events in the past 24 hours first,
            // then one entry for each status count the helper returned, then the total. A count
            // whose key is missing from the dictionary is left out, not shown as 0. Each audit
            // entry links to its list action with the status preset; for example, the ReAudit
            // count links to ManageEvents filtered to Editted.
            Dictionary<EventManageableCounts, int> eventManageableCounts = EventThreads.GetManageableCounts();

            // The application record supplies the two counts that are not in the dictionary: new
            // in the past 24 hours and total.
            DalroNia.Common.Application app = Applications.GetApplication(ApplicationIDs.Instance().Event());

            List<ManageableCount> manageableCount = new List<ManageableCount>();
            //添加新增活动统计
            manageableCount.Add(new ManageableCount() { Name = "新增活动", Value = app.CountInPast24Hours });

            if (eventManageableCounts.ContainsKey(EventManageableCounts.WaitingAudit))
                manageableCount.Add(new ManageableCount() { Name = "待审核活动", Value = eventManageableCounts[EventManageableCounts.WaitingAudit], Url = PRIBENIXUrlHelper.Action("ManageEvents", "ManageEvent", new RouteValueDictionary() { { "auditingStatusForDisplay", AuditingStatusesForDisplay.WaitingAuditing } }) });
            if (eventManageableCounts.ContainsKey(EventManageableCounts.ReAudit))
                manageableCount.Add(new ManageableCount() { Name = "需再审核活动", Value = eventManageableCounts[EventManageableCounts.ReAudit], Url = PRIBENIXUrlHelper.Action("ManageEvents", "ManageEvent", new RouteValueDictionary() { { "auditingStatusForDisplay", AuditingStatusesForDisplay.Editted } }) });

            if (eventManageableCounts.ContainsKey(EventManageableCounts.WaitingPhotoAudit))
                manageableCount.Add(new ManageableCount() { Name = "待审核活动照片", Value = eventManageableCounts[EventManageableCounts.WaitingPhotoAudit], Url = PRIBENIXUrlHelper.Action("ManageEventPhotos", "ManageEvent", new RouteValueDictionary() { { "auditingStatusForDisplay", AuditingStatusesForDisplay.WaitingAuditing } }) });
            if (eventManageableCounts.ContainsKey(EventManageableCounts.EditeePhoto))
                manageableCount.Add(new ManageableCount() { Name = "需再审核活动照片", Value = eventManageableCounts[EventManageableCounts.EditeePhoto], Url = PRIBENIXUrlHelper.Action("ManageEventPhotos", "ManageEvent", new RouteValueDictionary() { { "auditingStatusForDisplay", AuditingStatusesForDisplay.Editted } }) });

            //待审核活动照片评论
            if (eventManageableCounts.ContainsKey(EventManageableCounts.WaitingPhotoCommentAudit))
                manageableCount.Add(new ManageableCount() { Name = "待审核活动照片评论", Value = eventManageableCounts[EventManageableCounts.WaitingPhotoCommentAudit], Url = PRIBENIXUrlHelper.Action("ManageEventPhotosComments", "ManageEvent", new RouteValueDictionary() { { "auditingStatusForDisplay", AuditingStatusesForDisplay.WaitingAuditing } }) });

            //活动留言
            if (eventManageableCounts.ContainsKey(EventManageableCounts.WaitingPostAudit))
                manageableCount.Add(new ManageableCount() { Name = "待审核活动留言", Value = eventManageableCounts[EventManageableCounts.WaitingPostAudit], Url = PRIBENIXUrlHelper.Action("ManageEventPosts", "ManageEvent", new RouteValueDictionary() { { "auditingStatusForDisplay", AuditingStatusesForDisplay.WaitingAuditing } }) });

            //添加总活动数统计
            manageableCount.Add(new ManageableCount() { Name = "总活动", Value = app.TotalCount });

            // AllowGet is required because this action has no verb restriction, and MVC's
            // JsonResult refuses GET requests without it.
            return Json(manageableCount, JsonRequestBehavior.AllowGet);
        }

        #endregion

        /// <summary>
        /// Every mutating action ends here. A returnUrl that passes IsLocalUrl is followed as
        /// given, and anything else, including null or empty, goes to defaultAction on this
        /// controller.
        /// </summary>
        private ActionResult RedirectToLocal(string returnUrl, string defaultAction)
        {
            if (IsLocalUrl(returnUrl))
                return Redirect(returnUrl);
            return RedirectToAction(defaultAction);
        }

        private bool IsLocalUrl(string url)
        {
            if (string.IsNullOrEmpty(url))
                return false;
            Uri absoluteUri;
            if (Uri.TryCreate(url, UriKind.Absolute, out absoluteUri))
                return (absoluteUri.Scheme == Uri.UriSchemeHttp || absoluteUri.Scheme == Uri.UriSchemeHttps)
                    && string.Equals(absoluteUri.Host, Request.Url.Host, StringComparison.OrdinalIgnoreCase);
            if (url.StartsWith("~/"))
                return true;
            return url.StartsWith("/") && !url.StartsWith("//") && !url.StartsWith("/\\");
        }
	}
}

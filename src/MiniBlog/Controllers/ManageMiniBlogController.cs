/*
 * Serves the back-office pages for moderating mini-blog threads and comments. Two GET actions
 * build a paged query from the status filter, the page index and an OwnerUserID query-string
 * value, then render the matching list. Two POST actions take the ids posted in the CheckBoxGroup
 * form field and apply a bulk delete or an auditing-status change to them. The POST actions report
 * their outcome through the TempData keys StatusMessageType (1 for success, -1 for failure) and
 * StatusMessageContent, then redirect to returnUrl so that the next request can show the message.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using DalroNia.Common.Controllers;
using DalroNia.Common;
using DalroNia.Web;
using DalroNia.Utils;

namespace DalroNia.MiniBlog.Controllers
{
    /// <summary>
    /// As a class-level filter attribute, ManageAuthorize applies to all four actions below.
    /// </summary>
    [ManageAuthorize()]
    public class ManageMiniBlogController : ManageControllerBase
    {
        [AcceptVerbs(HttpVerbs.Get)]
        public ActionResult MiniBlogThreads(AuditingStatusesForDisplay? status, int? PageIndex)
        {
            this.SetPageTitle("迷你博客主题管理");
            int PageSize = 17;
            // A missing status falls back to All, and a missing or non-positive page index falls
            // back to 1, so both page 0 and page -3 show page 1. A missing OwnerUserID query value
            // becomes -1.
            MiniBlogThreadQuery query = new MiniBlogThreadQuery()
            {
                AuditingStatusForDisplay = status.HasValue ? status : AuditingStatusesForDisplay.All,
                PageIndex = (PageIndex.HasValue && PageIndex > 0) ? PageIndex.Value : 1,
                PageSize = PageSize,
                EnablePaging = true,
                OwnerUserID = Request.QueryString.GetInt("OwnerUserID", -1)
            };
            PagingDataSet<MiniBlogThread> pageList = MiniBlogs.GetThreads(query);
            // The view gets the effective filter rather than the raw nullable argument, so a
            // request without a status still reports All.
            ViewData["status"] = query.AuditingStatusForDisplay;
            return View("Pages/MiniBlog/MiniBlogThreads.aspx", pageList);
        }

        [AcceptVerbs(HttpVerbs.Get)]
        public ActionResult MiniBlogComments(AuditingStatusesForDisplay? status, int? PageIndex)
        {
            this.SetPageTitle("迷你博客评论管理");
            int PageSize = 17;
            // The defaults match the thread list, but here the OwnerUserID query-string value goes
            // into the query's UserID property.
            MiniBlogCommentQuery query = new MiniBlogCommentQuery()
            {
                AuditingStatusForDisplay = status.HasValue ? status : AuditingStatusesForDisplay.All,
                PageIndex = (PageIndex.HasValue && PageIndex > 0) ? PageIndex.Value : 1,
                PageSize = PageSize,
                EnablePaging = true,
                UserID = Request.QueryString.GetInt("OwnerUserID", -1)
            };
            PagingDataSet<MiniBlogComment> pageList = MiniBlogs.GetComments(query);
            ViewData["status"] = query.AuditingStatusForDisplay;
            return View("Pages/MiniBlog/MiniBlogComments.aspx", pageList);
        }

        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult DeleteBlogThreadsOrComments(string returnUrl, MiniBlogThreadOrComment? DelCate)
        {
            // CheckBoxGroup carries the checked ids as one comma-separated string, for example
            // "3,7,x,12".
            string ids = Request.Form["CheckBoxGroup"];
            if (!string.IsNullOrEmpty(ids))
            {
                string[] aids = ids.Split(new char[] { ',' });
                if (aids != null && aids.Length > 0)
                {
                    List<int> idl = new List<int>();
                    // int.Parse rejects some entries, and those are dropped without notice, so
                    // "3,7,x,12" becomes [3, 7, 12]. A list where every entry is invalid gives an
                    // empty list, and that empty list is still passed on.
                    foreach (string s in aids)
                    {
                        int i = 0;
                        try
                        {
                            i = int.Parse(s);
                            idl.Add(i);
                        }
                        catch { }
                    }
                    try
                    {
                        // If DelCate is null or matches neither value, nothing is deleted, but the
                        // success message is still set.
                        if (DelCate.HasValue && DelCate.Value.Equals(MiniBlogThreadOrComment.Comments))
                        {
                            MiniBlogs.DeleteComments(idl);
                        }
                        else if (DelCate.HasValue && DelCate.Value.Equals(MiniBlogThreadOrComment.Threads))
                        {
                            MiniBlogs.DeleteThreads(idl);
                        }
                        TempData["StatusMessageType"] = 1;
                        TempData["StatusMessageContent"] = "批量删除成功";
                    }
                    catch
                    {
                        // Any exception from the MiniBlogs call becomes the failure message, and
                        // the exception itself is discarded.
                        TempData["StatusMessageType"] = -1;
                        TempData["StatusMessageContent"] = "批量删除失败";
                    }
                }
            }
            else
            {
                TempData["StatusMessageType"] = -1;
                TempData["StatusMessageContent"] = "请选中以下要操作的内容";
            }

            // Every branch redirects, the empty-selection branch included, so TempData carries the
            // message to the page returnUrl points at.
            return Redirect(returnUrl);
        }

        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult UpdateThreadorCommentStatus(string returnUrl, AuditingStatuses auditingStatus, MiniBlogThreadOrComment ActionCate)
        {
            string ids = Request.Form["CheckBoxGroup"];
            if (!string.IsNullOrEmpty(ids))
            {
                string[] aids = ids.Split(new char[] { ',' });
                if (aids != null && aids.Length > 0)
                {
                    // Parsing works as in the delete action: unparseable ids are skipped.
                    List<int> idl = new List<int>();
                    foreach (string s in aids)
                    {
                        int i = 0;
                        try
                        {
                            i = int.Parse(s);
                            idl.Add(i);
                        }
                        catch { }
                    }
                    try
                    {
                        // ActionCate is not nullable here, so it is compared directly. A value
                        // that matches neither case still reports success without updating
                        // anything.
                        if (ActionCate.Equals(MiniBlogThreadOrComment.Comments))
                        {
                            MiniBlogs.UpdateCommentAuditingStatuses(idl, auditingStatus);
                        }
                        else if (ActionCate.Equals(MiniBlogThreadOrComment.Threads))
                        {
                            MiniBlogs.UpdateThreadAuditingStatuses(idl, auditingStatus);
                        }
                        TempData["StatusMessageType"] = 1;
                        TempData["StatusMessageContent"] = "批量操作成功";
                    }
                    catch
                    {
                        TempData["StatusMessageType"] = -1;
                        TempData["StatusMessageContent"] = "批量操作失败";
                    }
                }
            }
            else
            {
                TempData["StatusMessageType"] = -1;
                TempData["StatusMessageContent"] = "请选中要操作的内容";
            }

            return Redirect(returnUrl);
        }
    }
}

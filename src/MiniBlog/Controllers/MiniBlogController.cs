/*
 * Serves a user's public mini-blog area. It has full pages that list one user's threads or the
 * threads selected for that user's friends, partial views that render a thread's comments, and
 * actions that create or delete threads and comments. Comment actions come in two families, the
 * plain ones and the InActive ones, and each finishes by re-rendering its own comment partial
 * view, so the caller receives fresh HTML after the change. Deletions go ahead only when the
 * current user is a content administrator or matches an ID stored on the item. New items take
 * their author and UserID from CurrentUser and their PostSource from WebUtils.IPAddress.
 */
using System.Web;
using System.Web.Mvc;
using DalroNia.Common;
using DalroNia.Common.Controllers;
using DalroNia.Utils;
using DalroNia.Web;

namespace DalroNia.MiniBlog.Controllers
{
    public class MiniBlogController : UserDomainControllerBase
    {
        [AcceptVerbs(HttpVerbs.Get)]
        public ActionResult Control_ShowMiniBlog(string userDomainName)
        {
            // Loads the section of the user named by the domain and renders it into the
            // ShowMiniBlog partial view.
            DalroNia.Common.User user = Users.GetUser(userDomainName);
            MiniBlogSection ms = MiniBlogs.GetSection(user.UserID, true);
            return PartialView("Controls/MiniBlogs/ShowMiniBlog.ascx", ms);
        }

        [UserVisitAndUserDomainHitTime()]
        [UserDomainAuthorize(RequireOwnerOrAdministrator = false)]
        [AcceptVerbs(HttpVerbs.Get)]
        public ActionResult ListMyMiniBlogThreads(string userDomainName, bool? isReply)
        {
            this.SetPageTitle(new string[] { "迷你博客" });
            PagingDataSet<MiniBlogThread> threads = null;

            DalroNia.Common.User user = Users.GetUser(userDomainName);

            // An unknown or anonymous user leaves threads null, so the view receives a null model
            // instead of a page of results.
            if (user != null && !user.IsAnonymous)
            {
                // 开始加载数据
                MiniBlogThreadQuery query = new MiniBlogThreadQuery();

                query.OwnerUserID = user.UserID;

                // pageIndex is read from the query string with a default of 1 and is passed on as
                // given, without the positive-value check the manage pages apply.
                query.PageIndex = Request.QueryString.GetInt("pageIndex", 1);
                query.PageSize = 15;

                threads = MiniBlogs.GetThreads(query);

            }
            // isReply reaches ViewData only when it is supplied, so the view must handle a missing
            // key.
            if (isReply.HasValue)
                this.ViewData["isReply"] = isReply.Value;
            return View("Pages/MiniBlogs/ListMyMiniBlogThreads.aspx", threads);
        }
        
        /// <summary>
        /// Unlike ListMyMiniBlogThreads, this action sets RequireOwnerOrAdministrator to true.
        /// </summary>
        [UserVisitAndUserDomainHitTime()]
        [UserDomainAuthorize(RequireOwnerOrAdministrator = true)]
        [AcceptVerbs(HttpVerbs.Get)]
        public ActionResult ListMiniBlogThreadsOfFriends(string userDomainName)
        {
            this.SetPageTitle(new string[] { "迷你博客" });
            PagingDataSet<MiniBlogThread> threads = null;

            DalroNia.Common.User user = Users.GetUser(userDomainName);

            if (user != null && !user.IsAnonymous)
            {
                // 开始加载数据
                MiniBlogThreadQuery query = new MiniBlogThreadQuery();

                // Threads are selected through UserIDForSearchFriend rather than OwnerUserID.
                query.UserIDForSearchFriend = user.UserID;

                query.PageIndex = Request.QueryString.GetInt("pageIndex", 1);
                query.PageSize = 15;

                threads = MiniBlogs.GetThreads(query);

            }

            return View("Pages/MiniBlogs/ListMiniBlogThreadsOfFriends.aspx", threads);
        }

        [UserDomainAuthorize(RequireOwnerOrAdministrator = true)]
        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult CreateMiniBlogThread(int ownerUserID, string returnUrl)
        {
            // ownerUserID comes from the request and becomes the thread owner, while UserID and
            // Author always come from CurrentUser, so the owner and the poster can differ.
            string miniBlogBody = Request.Form["miniBlogBody"];
            MiniBlogThread t = new MiniBlogThread();
            t.Body = miniBlogBody;
            t.OwnerUserID = ownerUserID;
            t.Author = CurrentUser.DisplayName;
            t.PostMode = PostModes.Html;
            t.PostSource = WebUtils.IPAddress;
            t.UserID = CurrentUser.UserID;
            MiniBlogs.CreateThread(t);
            return Redirect(returnUrl);
        }

        /// <summary>
        /// The response is "ok" in every case: thread missing, caller not permitted, or thread
        /// deleted. The response alone therefore does not show whether a delete happened.
        /// </summary>
        public ActionResult DeleteMiniBlogThread(int threadID)
        {
            MiniBlogThread t = MiniBlogs.GetThread(threadID);
            if (t != null)
            {
                if (CurrentUser.IsContentAdministrator || CurrentUser.UserID == t.OwnerUserID)
                    MiniBlogs.DeleteThread(t);
            }
            ContentResult cr = new ContentResult();
            cr.Content = "ok";
            return cr;
        }
        
        [AcceptVerbs(HttpVerbs.Get)]
        public ActionResult Control_ListMiniBlogThreadComments(int threadID)
        {
            PagingDataSet<MiniBlogComment> mbComments = null;

            MiniBlogThread mb = MiniBlogs.GetThread(threadID);
            if (mb != null)
            {
                MiniBlogCommentQuery query = new MiniBlogCommentQuery();
                query.ThreadID = threadID;
                query.OwnerUserID = mb.OwnerUserID;
                // EnablePaging is false and PageSize is int.MaxValue passed through
                // ValueHelper.GetSafeSqlInt, so the query asks for all of the thread's comments in
                // one set.
                query.PageSize = ValueHelper.GetSafeSqlInt(int.MaxValue);
                query.EnablePaging = false;
                mbComments = MiniBlogs.GetComments(query);
            }
            // ThreadID is set even when the thread is missing and the model is null, so the
            // partial view still knows which thread it belongs to.
            ViewData["ThreadID"] = threadID;
            return PartialView("Controls/MiniBlogs/ListMiniBlogThreadComments.ascx", mbComments);

        }
        
        [AcceptVerbs(HttpVerbs.Get)]
        public ActionResult Control_ListMiniBlogCommentsInActive(int threadID, int miniBlogActiveCount)
        {
            PagingDataSet<MiniBlogComment> mbComments = null;
            // isDeleted starts true and is cleared only when the thread is found, which lets the
            // view tell a removed thread apart from one that has no comments.
            bool isDeleted = true;
            MiniBlogThread mb = MiniBlogs.GetThread(threadID);
            if (mb != null)
            {
                isDeleted = false;
                MiniBlogCommentQuery query = new MiniBlogCommentQuery();
                query.ThreadID = threadID;
                query.OwnerUserID = mb.OwnerUserID;
                query.PageSize = ValueHelper.GetSafeSqlInt(int.MaxValue);
                query.EnablePaging = false;
                mbComments = MiniBlogs.GetComments(query);
            }
            ViewData["isDeleted"] = isDeleted;
            ViewData["ThreadID"] = threadID;
            // miniBlogActiveCount is passed through to the view unchanged.
            ViewData["miniBlogActiveCount"] = miniBlogActiveCount;
            return PartialView("Controls/MiniBlogs/ListMiniBlogCommentsInActive.ascx", mbComments);

        }

        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult CreateMiniBlogComment(int threadID)
        {
            // A comment on a missing thread is skipped without notice, and the comment list is
            // rendered either way.
            MiniBlogThread mb = MiniBlogs.GetThread(threadID);
            if (mb != null)
            {
                string miniBlogBody = Request.Form["miniBlogCommentBody"];
                MiniBlogComment c = new MiniBlogComment();
                c.ThreadID = threadID;
                c.Body = miniBlogBody;
                // OwnerUserID is copied from the thread, so the comment records the thread's
                // owner, while UserID records the commenter.
                c.OwnerUserID = mb.OwnerUserID;
                c.PostMode = PostModes.Html;
                c.PostSource = WebUtils.IPAddress;
                c.UserID = CurrentUser.UserID;
                c.Author = CurrentUser.DisplayName;
                MiniBlogs.CreateComment(c);
            }

            // The refreshed partial view comes from calling the GET action directly, not from a
            // redirect.
            return Control_ListMiniBlogThreadComments(threadID);
        }

        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult CreateMiniBlogCommentInActive(int threadID, int miniBlogActiveCount)
        {
            MiniBlogThread mb = MiniBlogs.GetThread(threadID);
            if (mb != null)
            {
                string miniBlogBody = Request.Form["miniBlogCommentBody"];
                MiniBlogComment c = new MiniBlogComment();
                c.ThreadID = threadID;
                c.Body = miniBlogBody;
                c.OwnerUserID = mb.OwnerUserID;
                c.PostMode = PostModes.Html;
                c.PostSource = WebUtils.IPAddress;
                c.UserID = CurrentUser.UserID;
                c.Author = CurrentUser.DisplayName;
                MiniBlogs.CreateComment(c);
            }

            return Control_ListMiniBlogCommentsInActive(threadID, miniBlogActiveCount);
        }

        public ActionResult DeleteMiniBlogCommentInActive(int threadID, int commentID, int miniBlogActiveCount)
        {
            MiniBlogComment c = MiniBlogs.GetComment(commentID);
            if (c != null)
            {
                // Permission is checked against the comment's OwnerUserID, which creation copies
                // from the thread. The thread owner can therefore remove any comment on their
                // thread.
                if (CurrentUser.IsContentAdministrator || CurrentUser.UserID == c.OwnerUserID)
                    MiniBlogs.DeleteComment(commentID);
            }
            return Control_ListMiniBlogCommentsInActive(threadID, miniBlogActiveCount);
        }

        public ActionResult DeleteMiniBlogComment(int threadID, int commentID)
        {
            MiniBlogComment c = MiniBlogs.GetComment(commentID);
            if (c != null)
            {
                // This variant checks c.UserID, the commenter. A commenter can remove their own
                // comment, while a thread owner who is not a content administrator cannot remove
                // other people's comments here.
                if (CurrentUser.IsContentAdministrator || CurrentUser.UserID == c.UserID)
                    MiniBlogs.DeleteComment(commentID);
            }

            return Control_ListMiniBlogThreadComments(threadID);
        }
        
        [AcceptVerbs(HttpVerbs.Get)]
        public ActionResult miniBlogThreadCommentCount(int threadID)
        {
            // Returns the thread's ReplyCount as plain text, or "0" when the thread does not
            // exist.
            MiniBlogThread thread = MiniBlogs.GetThread(threadID);
            int num = 0;
            if (thread != null)
                num = thread.ReplyCount;
            return Content(num.ToString());
        }
    }
}

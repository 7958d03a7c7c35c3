/*
 * Answers a blog-comment URL with a 301 redirect to the paged comments view of the thread given by
 * ThreadID. It picks the last page from the thread's comment count and adds an anchor when
 * anchorPostID is positive. IsReusable is true because the handler keeps no per-request state in
 * fields.
 */
using System.Web;
using DalroNia.Common;
using System.Web.Routing;
using DalroNia.Utils;
using DalroNia.Configuration;

namespace DalroNia.Blog.Handlers
{
    public class BlogCommentUrlHandler : IHttpHandler
    {
        #region IHttpHandler Members

        public bool IsReusable
        {
            get
            {
                return true;
            }
        }

        public void ProcessRequest(HttpContext context)
        {
            string url = string.Empty;

            int anchorPostId = 0;
            if (!string.IsNullOrEmpty(context.Request.QueryString["anchorPostID"]))
            {
                // Missing or non-numeric ids stay at 0.
                int.TryParse(context.Request.QueryString["anchorPostID"], out anchorPostId);
            }

            int threadId = 0;
            if (!string.IsNullOrEmpty(context.Request.QueryString["ThreadID"]))
            {
                int.TryParse(context.Request.QueryString["ThreadID"], out threadId);
            }

            int pageIndex = 1;//this indicates the last page number
            BlogThread bt = BlogThreads.GetThread(threadId, null, true);
            if (bt != null)
            {
                // The comparison reads CommentCount before the increment, while the division reads
                // it after. With 20 per page and 45 comments: 45 > 20, then 46 / 20 = 2 with
                // remainder 6, so the page is 3. With 20 or fewer comments, the page stays 1.
                if (bt.CommentCount++ > BlogSectionConfiguration.Instance().CommentsPerPage)
                {
                    pageIndex = bt.CommentCount / BlogSectionConfiguration.Instance().CommentsPerPage;
                    if (bt.CommentCount % BlogSectionConfiguration.Instance().CommentsPerPage > 0)
                    {
                        pageIndex++;
                    }
                }
            }
            
            // The anchor overload is used only for a positive post id.
            if (anchorPostId > 0)
                url = SiteUrls.Instance().ShowBlogCommentsPaged(bt, pageIndex, anchorPostId);
            else
                url = SiteUrls.Instance().ShowBlogCommentsPaged(bt, pageIndex);

        
            WebUtils.Redirect301(context, url);
        }

        #endregion
    }
}

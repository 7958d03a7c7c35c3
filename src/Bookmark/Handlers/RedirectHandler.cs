/*
 * Sends a visitor to a bookmark's URL after checking that the url and BookmarkID query values
 * match a stored bookmark, then counts one web view; an empty url, unknown bookmark or mismatch
 * goes home instead.
 */
namespace DalroNia.Bookmark.Handlers
{
    using System.Web;

    using DalroNia.Bookmark;
    using DalroNia.Common;
    using DalroNia.Configuration;

    public class RedirectHandler : IHttpHandler
    {
        #region IHttpHandler Members

        public void ProcessRequest(HttpContext context)
        {
            string url = context.Request.QueryString["url"];
            int bookmarkID = 0;

            if (!string.IsNullOrEmpty(url))
            {
                try
                {
                    // A missing or non-numeric BookmarkID is swallowed here, leaving 0, which
                    // sends the request home below.
                    bookmarkID = int.Parse(context.Request.QueryString["BookmarkID"]);
                }
                catch { }

                Bookmark bookmark = bookmarkID > 0 ? Bookmarks.GetBookmark(bookmarkID, false) : null;
                if (bookmark == null || bookmark.BookmarkUrl != url)
                    context.Response.Redirect(SiteUrls.Instance().Home(), true);

                // Reached only on a match, since Redirect with true ends the response.
                if (bookmarkID > 0)
                {
                    CounterFactory.GetCounter(typeof(BookmarkCounter)).AddWebView(bookmarkID);
                }

                context.Response.Redirect(url, true);
            }
            else
            {
                context.Response.Redirect(SiteUrls.Instance().Home(), true);
            }

        }

        public bool IsReusable
        {
            get
            {
                return true;
            }
        }
        #endregion
    }
}

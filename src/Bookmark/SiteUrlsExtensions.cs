/*
 * Extension methods on SiteUrls that build the bookmark module's app-relative URLs and resolve
 * them through WebUtils.ResolveUrl. Most pick an extensionless route when IISVersion is 7 or above
 * and fall back to a Bookmark.aspx path-info form otherwise.
 */
using System;
using DalroNia.Configuration;
using DalroNia.Utils;
using DalroNia.Club;

namespace DalroNia.Bookmark
{
    public static class SiteUrlsExtensions
    {
        /// <summary>
        /// The url is placed into the query string as given; for example bookmarkID 5 and url x
        /// give ~/services/Bookmark/BookmarkRedirect.ashx?BookmarkID=5&amp;Url=x before resolving.
        /// </summary>
        public static string BookmarkRedirect(this SiteUrls siteUrls, int bookmarkID, string url)
        {
            return WebUtils.ResolveUrl(String.Format("~/services/Bookmark/BookmarkRedirect.ashx?BookmarkID={0}&Url={1}", bookmarkID, url));
        }

        /// <summary>
        /// For example bookmarkID 42 yields ~/Bookmark/B-42 on IIS 7 or later and
        /// ~/Bookmark.aspx/B-42 on earlier versions.
        /// </summary>
        public static string ShowBookmark(this SiteUrls siteUrls, int bookmarkID)
        {
            if (siteUrls.IISVersion >= 7)
                return WebUtils.ResolveUrl(String.Format("~/Bookmark/B-{0}", bookmarkID));
            else
                return WebUtils.ResolveUrl(String.Format("~/Bookmark.aspx/B-{0}", bookmarkID));
        }

        public static string ChannelBookmarkHome(this SiteUrls siteUrls)
        {
            if (siteUrls.IISVersion >= 7)
                return WebUtils.ResolveUrl("~/Bookmark");
            else
                return WebUtils.ResolveUrl("~/Bookmark.aspx");
        }

        public static string CopyToMyBookmark(this SiteUrls siteUrls, int bookmarkID)
        {
            if (siteUrls.IISVersion >= 7)
                return WebUtils.ResolveUrl(String.Format("~/Bookmark/Control_CopyToMyBookmark?BookmarkID={0}", bookmarkID));
            else
                return WebUtils.ResolveUrl(String.Format("~/Bookmark.aspx/Control_CopyToMyBookmark?BookmarkID={0}", bookmarkID));
        }

        /// <summary>
        /// Always uses the Bookmark.aspx form, whatever IISVersion is.
        /// </summary>
        public static string CopyToMyBookmarkByRightClick(this SiteUrls siteUrls)
        {
            return WebUtils.ResolveUrl("~/Bookmark.aspx/CopyToMyBookmarkByRightClick");
        }

    }
}

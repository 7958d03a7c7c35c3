/*
 * Builds site-relative URLs for forum threads, either in the channel forum or in a club's forum,
 * with variants that point at one post. Each base path is resolved through WebUtils.ResolveUrl,
 * and the post variants append to that resolved result.
 */
using System;
using DalroNia.Configuration;
using DalroNia.Utils;

namespace DalroNia.Forum
{
    /// <summary>
    /// 论坛主题的URL（频道论坛 ~/Forum/T-{threadID}，圈子论坛 ~/c/{clubDomainName}/Forum/T-{threadID}）
    /// </summary>
    public static class SiteUrlsExtensions
    {
        public static string ShowForumThread(this SiteUrls siteUrls, int threadID)
        {
            // IIS 7 or later gets the extensionless form, and earlier versions get the .aspx
            // segment; for threadID 15 the paths are ~/Forum/T-15 and ~/Forum.aspx/T-15.
            if (siteUrls.IISVersion >= 7)
                return WebUtils.ResolveUrl(String.Format("~/Forum/T-{0}", threadID));
            else
                return WebUtils.ResolveUrl(String.Format("~/Forum.aspx/T-{0}", threadID));
        }

        /// <summary>
        /// 主题中某贴子所在之处
        /// </summary>
        public static string ShowForumThreadGotoLastPost(this SiteUrls siteUrls, int threadID, int postID)
        {
            // The post ID goes into both the query and the fragment; thread 15 with post 230 gives
            // .../T-15?PostID=230#230.
            return String.Format("{0}?PostID={1}#{1}", ShowForumThread(siteUrls, threadID), postID);
        }

        public static string ShowForumThreadInClub(this SiteUrls siteUrls, string clubDomainName, int threadID)
        {
            // clubDomainName is inserted as given, without encoding; club "abc" with thread 15
            // gives ~/c/abc/Forum/T-15 on IIS 7 or later.
            if (siteUrls.IISVersion >= 7)
                return WebUtils.ResolveUrl(String.Format("~/c/{0}/Forum/T-{1}", clubDomainName, threadID));
            else
                return WebUtils.ResolveUrl(String.Format("~/c/{0}/Forum.aspx/T-{1}", clubDomainName, threadID));
        }

        /// <summary>
        /// 圈子论坛的主题中某贴子所在之处
        /// </summary>
        public static string ShowForumThreadGotoLastPostInClub(this SiteUrls siteUrls, string clubDomainName, int threadID, int postID)
        {
            return String.Format("{0}?PostID={1}#{1}", ShowForumThreadInClub(siteUrls, clubDomainName, threadID), postID);
        }
    }
}

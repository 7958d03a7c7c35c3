/*
 * Builds blog URLs as extension methods on SiteUrls, resolving each application-relative path
 * through WebUtils.ResolveUrl. Page routes depend on IISVersion: version 7 or later uses
 * extensionless paths such as ~/u/name/Blog/..., and older versions route through Blog.aspx. Some
 * overloads build on others by appending a query string or an #anchor.
 */
using System;

using DalroNia.Configuration;
using DalroNia.Utils;

namespace DalroNia.Blog
{
    /// <summary>
    /// 博客的链接
    /// </summary>
    public static class SiteUrlsExtensions
    {
        /// <summary>
        /// MetaWeblog API 的地址
        /// </summary>
        public static string MetaBlog(this SiteUrls siteUrls)
        {
            return WebUtils.ResolveUrl("~/services/Blog/MetaWeblog.ashx");
        }

        /// <summary>
        /// 用户博客的 RSD（Really Simple Discovery）
        /// </summary>
        public static string BlogRsd(this SiteUrls siteUrls, int ownerUserID)
        {
            // The owner ID is an int, so it goes into the query string without encoding.
            return WebUtils.ResolveUrl(String.Format("~/services/Blog/RSD.ashx?OwnerUserID={0}", ownerUserID));
        }

        /// <summary>
        /// 用户日志的 RSS
        /// </summary>
        public static string BlogRss(this SiteUrls siteUrls, string userName)
        {
            // The user name is URL-encoded here because it goes into a query string. The page
            // routes below put user names into the path as given.
            return WebUtils.ResolveUrl(String.Format("~/services/Blog/Rss.ashx?UserDomainName={0}", WebUtils.UrlEncode(userName)));
        }

        /// <summary>
        /// 用户某标签下日志的 RSS
        /// </summary>
        public static string BlogRss(this SiteUrls siteUrls, string userName, string tagName)
        {
            return WebUtils.ResolveUrl(String.Format("~/services/Blog/Rss.ashx?UserDomainName={0}&TagName={1}", WebUtils.UrlEncode(userName), WebUtils.UrlEncode(tagName)));
        }

        /// <summary>
        /// 日志页
        /// </summary>
        public static string ShowBlogThread(this SiteUrls siteUrls, string userName, BlogThread thread)
        {
            // IIS 7 and later get extensionless routes, and earlier versions need Blog.aspx in the
            // path. For example, user ann and post 5 give ~/u/ann/Blog.aspx/ShowBlogThread/5
            // before resolving.
            if (siteUrls.IISVersion >= 7)
                return WebUtils.ResolveUrl(String.Format("~/u/{0}/Blog/ShowBlogThread/{1}", userName, thread.ThreadID));
            else
                return WebUtils.ResolveUrl(String.Format("~/u/{0}/Blog.aspx/ShowBlogThread/{1}", userName, thread.ThreadID));
        }

        /// <summary>
        /// 用户某标签下的日志
        /// </summary>
        public static string ListBlogThreadsByUserTag(this SiteUrls siteUrls, string userName, string tagName)
        {
            // Only the tag name is encoded, because it sits in the query string; userName goes
            // into the path unchanged.
            if (siteUrls.IISVersion >= 7)
                return WebUtils.ResolveUrl(String.Format("~/u/{0}/Blog/ListBlogThreadsByTag?tagName={1}", userName, WebUtils.UrlEncode(tagName)));
            else
                return WebUtils.ResolveUrl(String.Format("~/u/{0}/Blog.aspx/ListBlogThreadsByTag?tagName={1}", userName, WebUtils.UrlEncode(tagName)));
        }

        /// <summary>
        /// 博客频道首页
        /// </summary>
        public static string ChannelBlogHome(this SiteUrls siteUrls)
        {
            if (siteUrls.IISVersion >= 7)
                return WebUtils.ResolveUrl("~/Blog");
            else
                return WebUtils.ResolveUrl("~/Blog.aspx");
        }

        /// <summary>
        /// 日志页中的一条评论
        /// </summary>
        public static string ShowBlogThread(this SiteUrls siteUrls, string userName, BlogThread thread, int postID)
        {
            // Appends the comment ID as a fragment, for example .../ShowBlogThread/5#12, so the
            // link points at that comment's anchor.
            return ShowBlogThread(siteUrls, userName, thread) + "#" + postID;
        }

        /// <summary>
        /// 日志评论的某一页
        /// </summary>
        public static string ShowBlogCommentsPaged(this SiteUrls siteUrls, BlogThread thread, int pageIndex)
        {
            // Looks up the owner's user name from the thread's OwnerUserID, then appends the
            // comment page as a query string.
            return ShowBlogThread(siteUrls, UserID2UserNameDictionaryName(thread.OwnerUserID), thread) + "?pageIndex=" + pageIndex;
        }

        /// <summary>
        /// 日志评论的某一页中的一条评论
        /// </summary>
        public static string ShowBlogCommentsPaged(this SiteUrls siteUrls, BlogThread thread, int pageIndex, int anchorPostID)
        {
            // Builds on the paged URL, so the fragment comes after the page, as in
            // ...?pageIndex=3#40.
            return ShowBlogCommentsPaged(siteUrls, thread, pageIndex) + "#" + anchorPostID;
        }

        /// <summary>
        /// 日志评论的 RSS
        /// </summary>
        public static string BlogCommentRss(this SiteUrls siteUrls, string userName, int threadID)
        {
            return WebUtils.ResolveUrl(String.Format("~/services/Blog/CommentRss.ashx?UserDomainName={0}&ThreadID={1}", WebUtils.UrlEncode(userName), threadID));
        }

        /// <summary>
        /// Maps a user ID to its user name through UserID2UserNameDictionary for the comment-page
        /// URLs.
        /// </summary>
        private static string UserID2UserNameDictionaryName(int userID)
        {
            return DalroNia.Common.UserID2UserNameDictionary.GetUserName(userID);
        }

        /// <summary>
        /// 日志页中评论所在的位置（gotoPostID 为该评论所属的一级评论，anchorPostID 为要定位的评论）
        /// </summary>
        public static string ShowBlogThreadGotoPageIndex(this SiteUrls siteUrls, string userName, int threadID, int gotoPostID, int anchorPostID)
        {
            // gotoPostID goes into the query string and anchorPostID into the fragment. For
            // example, thread 5, goto 12 and anchor 40 give .../ShowBlogThread/5?gotoPostID=12#40.
            if (siteUrls.IISVersion >= 7)
                return WebUtils.ResolveUrl(String.Format("~/u/{0}/Blog/ShowBlogThread/{1}?gotoPostID={2}#{3}", userName, threadID, gotoPostID, anchorPostID));
            else
                return WebUtils.ResolveUrl(String.Format("~/u/{0}/Blog.aspx/ShowBlogThread/{1}?gotoPostID={2}#{3}", userName, threadID, gotoPostID, anchorPostID));
        }
    }
}

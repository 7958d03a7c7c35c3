/*
 * Static helpers for pages: the signed-in user and their language, the site name, file extensions,
 * the verification code cookie, URL building, a referrer check and a posting rate limit. The
 * current user is looked up once per request and kept in HttpContext.Items. CheckPostDate keeps
 * each poster's last post time in the ASP.NET cache.
 */
using System;
using System.IO;
using System.Web;
using System.Web.Security;

using DalroNia.Utils;

namespace DalroNia.Common
{
    /// <summary>
    /// 全局工具：当前用户、站点名称、URL
    /// </summary>
    public static class Globals
    {
        private const string CurrentUserKey = "Globals:CurrentUser";

        /// <summary>
        /// 浏览器标题中各部分的分隔符
        /// </summary>
        public const string BrowserTitleSeparator = " - ";

        /// <summary>
        /// 站点名称
        /// </summary>
        public static string SiteName
        {
            get { return SiteSettingsManager.GetSiteSettings().SiteName; }
        }

        /// <summary>
        /// 当前登录用户（来自表单身份验证Cookie），未登录时返回null
        /// </summary>
        public static User GetCurrentUser()
        {
            HttpContext context = HttpContext.Current;
            if (context == null || context.User == null || !context.User.Identity.IsAuthenticated)
                return null;

            // Because of the per-request cache, Users.GetUser runs once per request for a user
            // that is found; a null result is not cached, so it is looked up again on the next
            // call.
            User user = context.Items[CurrentUserKey] as User;
            if (user == null)
            {
                user = Users.GetUser(context.User.Identity.Name);
                context.Items[CurrentUserKey] = user;
            }
            return user;
        }

        /// <summary>
        /// 当前用户的语言，未登录时为站点语言
        /// </summary>
        public static string GetCurrentUserLanguage()
        {
            User user = GetCurrentUser();
            if (user != null && !string.IsNullOrEmpty(user.Language))
                return user.Language;
            return SiteSettingsManager.GetSiteSettings().Language;
        }

        /// <summary>
        /// 文件扩展名（小写，不含"."）
        /// </summary>
        public static string GetExtension(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
                return string.Empty;
            // For example, Photo.JPG gives jpg, and a name without a dot gives an empty string.
            return Path.GetExtension(fileName).TrimStart('.').ToLowerInvariant();
        }

        /// <summary>
        /// 验证码图片（~/Services/VerifyCodeImage.ashx）写入Cookie的验证码；没有或无效时返回null
        /// </summary>
        public static string GetVerifyCodeFromCookie(HttpCookieCollection cookies)
        {
            HttpCookie cookie = cookies[VerifyCodeCookieName];
            if (cookie == null || string.IsNullOrEmpty(cookie.Value))
                return null;
            try
            {
                // The code is carried as the UserData of an encrypted forms ticket; Decrypt throws
                // on tampered or malformed input, and the catch turns that into null, the same as
                // an expired ticket.
                FormsAuthenticationTicket ticket = FormsAuthentication.Decrypt(cookie.Value);
                return ticket == null || ticket.Expired ? null : ticket.UserData;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// 保存验证码的Cookie名称
        /// </summary>
        public const string VerifyCodeCookieName = "VerifyCode";

        /// <summary>
        /// 主站上的完整URL
        /// </summary>
        public static string GetFullUrlInMainSite(string url)
        {
            return WebUtils.FullPath(url);
        }

        /// <summary>
        /// 资源（样式、图片）的URL；资源与主站在同一站点
        /// </summary>
        public static string GetFullUrlInResourceSite(string url)
        {
            return WebUtils.ResolveUrl(url);
        }

        /// <summary>
        /// 文件处理程序（上传、下载）的完整URL；文件存储与主站在同一站点
        /// </summary>
        public static string GetFullUrlInFileHandlerSite(string storageProviderName, string url)
        {
            return WebUtils.FullPath(url);
        }

        /// <summary>
        /// 请求的来源是否允许（防盗链）：无来源或来源为本站
        /// </summary>
        public static bool IsAllowableReferrer(HttpRequest request)
        {
            // Only host names are compared, case-insensitively; scheme and port are ignored, and a
            // request without a Referer header is allowed.
            return request.UrlReferrer == null || string.Equals(request.UrlReferrer.Host, request.Url.Host, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// 两次发帖的最小间隔（秒）
        /// </summary>
        private const int PostIntervalInSeconds = 3;

        /// <summary>
        /// 检查发帖时间：同一用户（匿名用户按IP）两次发帖的间隔少于 PostIntervalInSeconds 秒时抛出异常
        /// </summary>
        public static void CheckPostDate()
        {
            HttpContext context = HttpContext.Current;
            if (context == null)
                return;

            User user = GetCurrentUser();
            // Signed-in users are keyed by user ID and anonymous users by IP address, so anonymous
            // users behind one address share one limit.
            string cacheKey = "Globals:LastPostDate:" + (user != null ? user.UserID.ToString() : WebUtils.IPAddress);
            object lastPostDate = context.Cache[cacheKey];
            // For example, a post at 0 s followed by another at 2 s is rejected; a rejected
            // attempt throws before Insert, so it does not restart the wait.
            if (lastPostDate != null && DateTime.Now < ((DateTime)lastPostDate).AddSeconds(PostIntervalInSeconds))
                throw new PRIBENIXException(ExceptionType.DataIsInvalid, "发帖过于频繁，请稍后再试");

            // Absolute expiration after PostIntervalInSeconds removes the entry once the wait is
            // over, so a later post finds nothing and passes.
            context.Cache.Insert(cacheKey, DateTime.Now, null, DateTime.Now.AddSeconds(PostIntervalInSeconds), System.Web.Caching.Cache.NoSlidingExpiration);
        }
    }
}

/*
 * Helpers for the current ASP.NET request: turn "~/" paths into site-absolute, host-qualified or
 * physical paths, wrap HttpUtility encoding, read the client address and end a response with a
 * 301, 304 or 404 status. Methods that read HttpContext.Current fall back to a path without host,
 * or an empty address, when called outside a request.
 */
using System;
using System.IO;
using System.Web;
using System.Web.Hosting;

namespace DalroNia.Utils
{
    /// <summary>
    /// Web相关的工具方法
    /// </summary>
    public static class WebUtils
    {
        /// <summary>
        /// 把以"~/"开头的应用程序相对路径转为站点绝对路径
        /// </summary>
        public static string ResolveUrl(string relativeUrl)
        {
            // Only "~"-prefixed paths are rewritten: with application path "/app", "~/a/b" and
            // "~a/b" both give "/app/a/b"; anything else is returned as given.
            if (string.IsNullOrEmpty(relativeUrl) || !relativeUrl.StartsWith("~"))
                return relativeUrl;
            // Outside a hosted application the virtual path is null and the site root "/" is used.
            string applicationPath = HostingEnvironment.ApplicationVirtualPath ?? "/";
            if (!applicationPath.EndsWith("/"))
                applicationPath += "/";
            return applicationPath + relativeUrl.Substring(relativeUrl.StartsWith("~/") ? 2 : 1);
        }

        /// <summary>
        /// 当前请求的主机部分，如 http://127.0.0.1:8080
        /// </summary>
        public static string HostPath(Uri url)
        {
            return url.GetLeftPart(UriPartial.Authority);
        }

        /// <summary>
        /// 带主机的完整URL（当前请求的主机）
        /// </summary>
        public static string FullPath(string url)
        {
            HttpContext context = HttpContext.Current;
            if (context == null)
                return ResolveUrl(url);
            // Without a request there is no host to prepend, so only the site-absolute path comes
            // back.
            return FullPath(HostPath(context.Request.Url), url);
        }

        /// <summary>
        /// 带主机的完整URL
        /// </summary>
        public static string FullPath(string hostPath, string url)
        {
            // Absolute http and https addresses, in any letter case, pass through unchanged.
            if (string.IsNullOrEmpty(url) || url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                return url;
            return hostPath.TrimEnd('/') + ResolveUrl(url);
        }

        /// <summary>
        /// 虚拟路径（~/...）或物理路径对应的物理路径
        /// </summary>
        public static string GetPhysicalFilePath(string filePath)
        {
            // && binds before ||, so empty input and rooted paths not beginning with '/' (such as
            // "C:\data") are returned as they are.
            if (string.IsNullOrEmpty(filePath) || Path.IsPathRooted(filePath) && !filePath.StartsWith("/"))
                return filePath;
            if (filePath.StartsWith("~") || filePath.StartsWith("/"))
                return HostingEnvironment.MapPath(filePath) ?? Path.Combine(HttpRuntime.AppDomainAppPath, filePath.TrimStart('~', '/'));
            return filePath;
        }

        public static string HtmlEncode(string s)
        {
            return HttpUtility.HtmlEncode(s);
        }

        public static string HtmlDecode(string s)
        {
            return HttpUtility.HtmlDecode(s);
        }

        public static string UrlEncode(string s)
        {
            return HttpUtility.UrlEncode(s);
        }

        public static string UrlDecode(string s)
        {
            return HttpUtility.UrlDecode(s);
        }

        /// <summary>
        /// 当前请求的客户端IP
        /// </summary>
        public static string IPAddress
        {
            get
            {
                HttpContext context = HttpContext.Current;
                return context == null ? string.Empty : context.Request.UserHostAddress;
            }
        }

        /// <summary>
        /// 永久重定向
        /// </summary>
        public static void Redirect301(HttpContext context, string url)
        {
            context.Response.Clear();
            context.Response.StatusCode = 301;
            context.Response.AddHeader("Location", url);
            // Response.End stops the request, so nothing the caller writes after these calls is
            // sent.
            context.Response.End();
        }

        /// <summary>
        /// 返回304（未修改）
        /// </summary>
        public static void Return304(HttpContext context)
        {
            context.Response.Clear();
            context.Response.StatusCode = 304;
            context.Response.End();
        }

        /// <summary>
        /// 返回404（未找到）
        /// </summary>
        public static void Return404(this HttpContext context)
        {
            context.Response.Clear();
            context.Response.StatusCode = 404;
            context.Response.End();
        }
    }
}

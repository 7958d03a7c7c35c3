/*
 * Holds the helpers that file download handlers share. Subclasses implement ProcessRequest and can
 * call IsCacheOK to decide whether the client's copy is still current. They call
 * SetResponsesDetails to set the headers before writing the file in chunks of BufferLength.
 */
using System;
using System.Globalization;
using System.Web;

namespace DalroNia.Common.Handlers
{
    /// <summary>
    /// 文件下载处理程序的基类：客户端缓存的判断及下载响应的标头
    /// </summary>
    public abstract class DownloadFileHandlerBase : IHttpHandler
    {
        /// <summary>
        /// 分块输出的缓冲区大小（字节）
        /// </summary>
        protected const int BufferLength = 64 * 1024;

        public virtual bool IsReusable
        {
            get { return false; }
        }

        public abstract void ProcessRequest(HttpContext context);

        /// <summary>
        /// 客户端缓存是否仍然有效（请求带 If-Modified-Since 且文件之后未修改）
        /// </summary>
        protected static bool IsCacheOK(HttpContext context, DateTime lastModified)
        {
            string ifModifiedSince = context.Request.Headers["If-Modified-Since"];
            if (string.IsNullOrEmpty(ifModifiedSince))
                return false;
            DateTime since;
            // The header is parsed with the invariant culture and read as UTC when it names no
            // zone. An unparseable value returns false, so the whole file is sent.
            if (!DateTime.TryParse(ifModifiedSince, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out since))
                return false;
            // One second of tolerance covers HTTP dates carrying whole seconds only. A
            // lastModified of 10:00:00.700 against a header of 10:00:00 gives 09:59:59.700 <=
            // 10:00:00, so the cache is still valid.
            return lastModified.AddSeconds(-1) <= since;
        }

        /// <summary>
        /// 设置下载响应的内容类型、文件名及缓存标头
        /// </summary>
        protected static void SetResponsesDetails(HttpContext context, string contentType, string friendlyFileName, DateTime lastModified)
        {
            context.Response.ContentType = contentType;
            // Image types get no attachment disposition and can be shown inline. Every other type
            // is sent as a download named with the URL-encoded friendly name.
            if (!contentType.StartsWith("image", StringComparison.OrdinalIgnoreCase))
                context.Response.AddHeader("Content-Disposition", "attachment; filename=" + HttpUtility.UrlEncode(friendlyFileName));
            // Private cacheability lets the browser keep the file but not shared caches.
            context.Response.Cache.SetCacheability(HttpCacheability.Private);
            context.Response.Cache.SetLastModified(lastModified);
        }
    }
}

/*
 * Serves an RSS feed over HTTP. ProcessRequest keeps the request in a field, then ProcessFeed
 * looks for a CachedFeed in the application-wide HttpRuntime.Cache under CacheKey and calls the
 * subclass's BuildFeed on a miss. It writes the result as UTF-8 XML with an XML declaration.
 * Subclasses supply BaseUrl, CacheTime, CacheKey and BuildFeed, and FormatUrl uses BaseUrl to make
 * links absolute.
 */
using System;
using System.Web;
using System.Web.Caching;
using DalroNia.Rss;

namespace DalroNia.Common.Handlers
{
    /// <summary>
    /// RSS 处理程序基类：由 BuildFeed 生成输出，按 CacheKey 缓存 CacheTime 秒，以 text/xml 写出
    /// </summary>
    public abstract class BaseRssHandler : IHttpHandler
    {
        /// <summary>
        /// Set by ProcessRequest for each request and read through Context, so it is null until
        /// ProcessRequest runs.
        /// </summary>
        private HttpContext context;

        /// <summary>
        /// 当前请求
        /// </summary>
        protected HttpContext Context
        {
            get { return context; }
        }

        /// <summary>
        /// 站点地址（相对地址以它补全）
        /// </summary>
        protected abstract string BaseUrl { get; }

        /// <summary>
        /// 缓存的秒数
        /// </summary>
        protected abstract int CacheTime { get; }

        protected abstract string CacheKey { get; }

        /// <summary>
        /// RSS 的 XSL 样式表（没有时为空）
        /// </summary>
        protected virtual string StyleSheet
        {
            get { return null; }
        }

        protected abstract CachedFeed BuildFeed();

        /// <summary>
        /// Not reusable because each instance holds the current request in a field.
        /// </summary>
        public bool IsReusable
        {
            get { return false; }
        }

        public void ProcessRequest(HttpContext context)
        {
            this.context = context;
            ProcessFeed();
        }

        /// <summary>
        /// 取缓存的或新生成的输出并写出
        /// </summary>
        protected virtual void ProcessFeed()
        {
            string key = CacheKey;
            CachedFeed feed = HttpRuntime.Cache[key] as CachedFeed;
            if (feed == null)
            {
                feed = BuildFeed();
                // A null feed, or a CacheTime of zero or less, is not cached, so BuildFeed runs
                // again on the next request. Expiry is absolute: with CacheTime 300 the feed is
                // dropped five minutes after insertion, however often it is read.
                if (feed != null && CacheTime > 0)
                    HttpRuntime.Cache.Insert(key, feed, null, DateTime.Now.AddSeconds(CacheTime), Cache.NoSlidingExpiration);
            }
            Context.Response.ContentType = "text/xml";
            Context.Response.ContentEncoding = System.Text.Encoding.UTF8;
            // When BuildFeed returns null, the response carries only the content type and
            // encoding, with an empty body.
            if (feed != null)
            {
                // Last-Modified is capped at the current time, so a feed stamped in the future
                // does not send a future date.
                Context.Response.Cache.SetLastModified(feed.LastModified < DateTime.Now ? feed.LastModified : DateTime.Now);
                Context.Response.Write("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
                Context.Response.Write(feed.Xml);
            }
        }

        /// <summary>
        /// 把站内地址补全为完整地址
        /// </summary>
        protected string FormatUrl(string url)
        {
            // Null, empty and absolute http/https URLs are returned unchanged.
            if (string.IsNullOrEmpty(url) || url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                return url;
            return BaseUrl.TrimEnd('/') + "/" + url.TrimStart('/');
        }
    }
}

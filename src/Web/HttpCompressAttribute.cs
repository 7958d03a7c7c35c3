/*
 * Wraps the response filter in a gzip or deflate stream according to the request's Accept-Encoding
 * header, and marks the request in HttpContext.Items so it is compressed only once.
 */
using System;
using System.IO.Compression;
using System.Web;
using System.Web.Mvc;

namespace DalroNia.Web
{
    /// <summary>
    /// 按浏览器的 Accept-Encoding 以 gzip 或 deflate 压缩动作的输出
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, Inherited = true, AllowMultiple = false)]
    public class HttpCompressAttribute : ActionFilterAttribute
    {
        private const string CompressedKey = "HttpCompressAttribute:Compressed";

        public override void OnResultExecuting(ResultExecutingContext filterContext)
        {
            //子动作的输出属于父页面，只压缩一次
            HttpContextBase httpContext = filterContext.HttpContext;
            if (filterContext.IsChildAction || httpContext.Items[CompressedKey] != null)
                return;

            string acceptEncoding = httpContext.Request.Headers["Accept-Encoding"];
            if (string.IsNullOrEmpty(acceptEncoding))
                return;

            HttpResponseBase response = httpContext.Response;
            acceptEncoding = acceptEncoding.ToLowerInvariant();
            // Matching is a lowercase substring test and gzip wins when both are listed: "gzip,
            // deflate" selects gzip; a header naming neither leaves the response uncompressed.
            if (acceptEncoding.Contains("gzip"))
            {
                response.Filter = new GZipStream(response.Filter, CompressionMode.Compress);
                response.AppendHeader("Content-Encoding", "gzip");
            }
            else if (acceptEncoding.Contains("deflate"))
            {
                response.Filter = new DeflateStream(response.Filter, CompressionMode.Compress);
                response.AppendHeader("Content-Encoding", "deflate");
            }
            else
            {
                return;
            }

            // Vary tells caches that the body depends on Accept-Encoding, and the flag stops later
            // results in this request from wrapping the filter again.
            response.AppendHeader("Vary", "Accept-Encoding");
            httpContext.Items[CompressedKey] = true;
        }
    }
}

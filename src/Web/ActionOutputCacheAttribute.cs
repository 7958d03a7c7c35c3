/*
 * Caches the rendered text of GET actions for anonymous users in HttpRuntime.Cache.
 * OnActionExecuting builds a key and either answers from the cache or leaves a CachingState in
 * HttpContext.Items under the controller; OnResultExecuting finds that state and points the
 * response writer at a StringWriter; OnResultExecuted restores the writer, forwards the captured
 * text and stores it when the request succeeded. Cache hits and non-cacheable requests leave no
 * state, so both result hooks do nothing for them.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Caching;
using System.Web.Mvc;

namespace DalroNia.Web
{
    /// <summary>
    /// 动作输出缓存：匿名用户的GET请求，按控制器、动作、参数和QueryString缓存动作呈现的输出（包括子动作）
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, Inherited = true, AllowMultiple = false)]
    public class ActionOutputCacheAttribute : ActionFilterAttribute
    {
        private const string CacheKeyPrefix = "ActionOutputCache:";

        /// <summary>
        /// 缓存期限的类型（值为缓存的秒数）
        /// </summary>
        public enum CachingExpirationType
        {
            /// <summary>
            /// 很少变化的内容
            /// </summary>
            Static = 600
        }

        /// <summary>
        /// The enum's numeric value is the lifetime in seconds, so Static keeps an entry for 600
        /// seconds.
        /// </summary>
        private readonly CachingExpirationType expirationType;

        public ActionOutputCacheAttribute(CachingExpirationType expirationType)
        {
            this.expirationType = expirationType;
        }

        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            HttpContextBase httpContext = filterContext.HttpContext;
            if (httpContext.Request.HttpMethod != "GET" || httpContext.Request.IsAuthenticated)
                return;

            string cacheKey = GetCacheKey(filterContext);
            string output = HttpRuntime.Cache[cacheKey] as string;
            if (output != null)
            {
                // Setting Result skips the action; the cached text is written without capture
                // because no state was stored.
                filterContext.Result = new ContentResult { Content = output };
                return;
            }

            //每次执行的控制器实例不同，以它为键保存本次执行的缓存状态
            httpContext.Items[filterContext.Controller] = new CachingState { CacheKey = cacheKey };
        }

        public override void OnResultExecuting(ResultExecutingContext filterContext)
        {
            CachingState state = filterContext.HttpContext.Items[filterContext.Controller] as CachingState;
            if (state == null)
                return;

            //把结果的输出同时写入缓存的 StringWriter
            HttpResponseBase response = filterContext.HttpContext.Response;
            state.OriginalWriter = response.Output;
            state.CachingWriter = new StringWriter(System.Globalization.CultureInfo.InvariantCulture);
            response.Output = state.CachingWriter;
        }

        public override void OnResultExecuted(ResultExecutedContext filterContext)
        {
            HttpContextBase httpContext = filterContext.HttpContext;
            CachingState state = httpContext.Items[filterContext.Controller] as CachingState;
            if (state == null || state.CachingWriter == null)
                return;

            // The state is removed first so this execution's capture is finished only once.
            httpContext.Items.Remove(filterContext.Controller);
            httpContext.Response.Output = state.OriginalWriter;
            string output = state.CachingWriter.ToString();
            // The captured text is passed on to the original writer so the client still receives
            // it on a cache miss.
            state.OriginalWriter.Write(output);

            // Output of failed actions or non-200 responses is sent but not cached; the expiry is
            // absolute, counted from now.
            if (filterContext.Exception == null && httpContext.Response.StatusCode == 200)
                HttpRuntime.Cache.Insert(state.CacheKey, output, null, DateTime.UtcNow.AddSeconds((int)expirationType), Cache.NoSlidingExpiration);
        }

        private static string GetCacheKey(ActionExecutingContext filterContext)
        {
            StringBuilder key = new StringBuilder(CacheKeyPrefix);
            key.Append(filterContext.ActionDescriptor.ControllerDescriptor.ControllerName).Append('/').Append(filterContext.ActionDescriptor.ActionName);
            // Parameters are sorted by name, so {page=2, id=5} on Blog/List gives
            // "ActionOutputCache:Blog/List|id=5|page=2", with "?" and the query string appended
            // for a top-level action only.
            foreach (var parameter in filterContext.ActionParameters.OrderBy(p => p.Key))
                key.Append('|').Append(parameter.Key).Append('=').Append(parameter.Value);
            if (!filterContext.IsChildAction)
                key.Append('?').Append(filterContext.HttpContext.Request.QueryString);
            return key.ToString();
        }

        /// <summary>
        /// 一次动作执行的缓存状态
        /// </summary>
        private class CachingState
        {
            public string CacheKey;
            public TextWriter OriginalWriter;
            public StringWriter CachingWriter;
        }
    }
}

/*
 * Wraps one per-user browser cookie that stores keyed values, such as the name and URL remembered
 * for anonymous comments.
 */
using System;
using System.Web;

namespace DalroNia.Common
{
    /// <summary>
    /// 用户的浏览偏好Cookie（每个用户一个，匿名用户共用一个名称）；各应用以扩展方法读写其中的值
    /// </summary>
    public class UserCookie
    {
        private const string CookieNamePrefix = "DalroNiaUser";
        private const string RememberMeNameKey = "RememberMeName";
        private const string RememberMeUrlKey = "RememberMeUrl";

        private readonly HttpContextBase context;
        private readonly HttpCookie cookie;

        /// <param name="user">当前用户（匿名时可为null）</param>
        /// <param name="context">当前请求</param>
        public UserCookie(User user, HttpContextBase context)
        {
            this.context = context;
            // A user with ID 42 gets "DalroNiaUser42", while a null or anonymous user gets
            // "DalroNiaUser".
            string cookieName = CookieNamePrefix + (user == null || user.IsAnonymous ? string.Empty : user.UserID.ToString());
            HttpCookie requestCookie = context == null ? null : context.Request.Cookies[cookieName];
            // The incoming cookie is reused so that existing keys survive when it is written back.
            cookie = requestCookie ?? new HttpCookie(cookieName);
        }

        /// <summary>
        /// Cookie（以键值保存各项设置）
        /// </summary>
        public HttpCookie Cookie
        {
            get { return cookie; }
        }

        /// <summary>
        /// 把Cookie写入响应，保存一年
        /// </summary>
        public void WriteCookie()
        {
            // Without a request context, nothing is written.
            if (context == null)
                return;
            // Each write pushes the expiry to one year from now.
            cookie.Expires = DateTime.Now.AddYears(1);
            cookie.HttpOnly = true;
            context.Response.Cookies.Set(cookie);
        }

        #region 发表评论时记住的称呼与网址

        /// <summary>
        /// 记住的称呼（匿名评论）
        /// </summary>
        public string GetRememberMeInfor_name()
        {
            // A missing key returns an empty string.
            return HttpUtility.UrlDecode(cookie[RememberMeNameKey] ?? string.Empty);
        }

        /// <summary>
        /// 记住的网址（匿名评论）
        /// </summary>
        public string GetRememberMeInfor_url()
        {
            return HttpUtility.UrlDecode(cookie[RememberMeUrlKey] ?? string.Empty);
        }

        /// <summary>
        /// 记住称呼；为空时清除
        /// </summary>
        public void SaveRememberMeInfor_name(string name)
        {
            // A null name is stored as empty, and the value is URL-encoded and written to the
            // response at once.
            cookie[RememberMeNameKey] = HttpUtility.UrlEncode(name ?? string.Empty);
            WriteCookie();
        }

        /// <summary>
        /// 记住网址；为空时清除
        /// </summary>
        public void SaveRememberMeInfor_url(string url)
        {
            cookie[RememberMeUrlKey] = HttpUtility.UrlEncode(url ?? string.Empty);
            WriteCookie();
        }

        #endregion
    }
}

/*
 * Builds HTML-encoded user display names, and optional links to a user's personal space home page,
 * for code that has no view. Every public method encodes the name through UserDisplayName or
 * WebUtils.HtmlEncode before handing it to Link. Link wraps the name in an anchor only when the
 * space URL is non-empty. Missing or anonymous users get plain text.
 */
using DalroNia.Common;
using DalroNia.Configuration;
using DalroNia.Utils;

namespace DalroNia.Web
{
    /// <summary>
    /// 在视图之外（模块生成的通知、动态等）生成用户显示名称的 HTML
    /// </summary>
    public class PRIBENIXHtmlHelper
    {
        /// <summary>
        /// Created once at type initialization, and the private constructor makes Instance() the
        /// only way to reach it. The helper keeps no state.
        /// </summary>
        private static readonly PRIBENIXHtmlHelper _instance = new PRIBENIXHtmlHelper();

        private PRIBENIXHtmlHelper()
        {
        }

        /// <summary>
        /// 获取实例
        /// </summary>
        public static PRIBENIXHtmlHelper Instance()
        {
            return _instance;
        }

        /// <summary>
        /// 用户显示名称（已做HTML编码），用户为null时返回空字符串
        /// </summary>
        public string UserDisplayName(User user)
        {
            if (user == null)
                return string.Empty;
            // Falls back to UserName when DisplayName is null or empty: DisplayName "" with
            // UserName "tom" gives "tom", encoded.
            return WebUtils.HtmlEncode(string.IsNullOrEmpty(user.DisplayName) ? user.UserName : user.DisplayName);
        }

        /// <summary>
        /// 链接到用户个人空间首页的显示名称
        /// </summary>
        public string UserDisplayNameLink(User user)
        {
            return UserDisplayNameLink(user, false);
        }

        /// <summary>
        /// 链接到用户个人空间首页的显示名称
        /// </summary>
        /// <param name="openNewWindow">是否在新窗口中打开</param>
        public string UserDisplayNameLink(User user, bool openNewWindow)
        {
            string displayName = UserDisplayName(user);
            // The name is computed before this check, so both plain-text exits return the same
            // already-encoded text.
            if (user == null || user.IsAnonymous)
                return displayName;

            return Link(SiteUrls.Instance().UserDomainHome(user), openNewWindow, displayName);
        }

        /// <summary>
        /// 链接到用户个人空间首页的显示名称（用户已不存在时只显示名称）
        /// </summary>
        /// <param name="userID">用户ID</param>
        /// <param name="displayName">显示名称</param>
        /// <param name="openNewWindow">是否在新窗口中打开</param>
        public string UserDisplayNameLink(int userID, string displayName, bool openNewWindow)
        {
            // The lookup only decides whether to link and builds the URL. The shown text is the
            // caller's displayName, not the user's current name.
            User user = Users.GetUser(userID);
            if (user == null || user.IsAnonymous)
                return WebUtils.HtmlEncode(displayName);

            return Link(SiteUrls.Instance().UserDomainHome(user), openNewWindow, WebUtils.HtmlEncode(displayName));
        }

        /// <summary>
        /// 超链接，地址为空时只返回文字
        /// </summary>
        private static string Link(string url, bool openNewWindow, string html)
        {
            if (string.IsNullOrEmpty(url))
                return html;
            // url is inserted as given, while html must already be encoded. openNewWindow adds
            // target="_blank".
            return string.Format("<a href=\"{0}\"{1}>{2}</a>", url, openNewWindow ? " target=\"_blank\"" : string.Empty, html);
        }
    }
}

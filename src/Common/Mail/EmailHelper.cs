/*
 * Builds the name/value token lists that email templates fill in: GetCommonFields supplies
 * site-wide values and GetUserFields supplies values about one user. Both read HttpContext.Current
 * to build absolute URLs from the current request's host, so they must run inside a web request.
 */
using DalroNia.Common;
using DalroNia.Utils;
using DalroNia.Configuration;
using System;
using System.Collections.Generic;
using System.Web;

namespace DalroNia.Common.Mail
{
    /// <summary>
    /// 邮件帮助类
    /// 可直接调用此类来产生相应地提示内容
    /// </summary>
    public class EmailHelper
    {
        /// <summary>
        /// The private constructor leaves the class usable only through its static methods.
        /// </summary>
        private EmailHelper()
        { }

        /// <summary>
        /// 获取公共字段
        /// </summary>
        public static List<EmailTextToken> GetCommonFields()
        {
            List<EmailTextToken> fields = new List<EmailTextToken>();

            DateTime now = DateTime.Now;
            SiteSettings settings = SiteSettingsManager.GetSiteSettings();
            // Uses the server's local time, with the site timezone value spliced into the custom
            // format pattern before formatting.
            fields.Add(new EmailTextToken("TimeSent", now.ToString(string.Format("dddd, yyyy-MM-dd hh:mm tt [GMT {0}]", settings.SiteTimezone.ToString()))));
            fields.Add(new EmailTextToken("SiteName", WebUtils.HtmlDecode(HtmlUtils.StripHtmlXmlTags(settings.SiteName)).Trim()));
            // The sender address falls back to the admin address when no no-reply address is
            // configured.
            fields.Add(new EmailTextToken("AdminEmailFrom", string.IsNullOrEmpty(settings.NoReplyEmailAddress) ? settings.AdminEmailAddress : settings.NoReplyEmailAddress));

            HttpContext context = HttpContext.Current;
            // Host part of the current request URL, used to turn the site-relative routes below
            // into absolute links that an email client can open.
            string HostPath = WebUtils.HostPath(context.Request.Url);
            fields.Add(new EmailTextToken("LoginUrl", WebUtils.FullPath(HostPath, SiteUrls.Instance().LoginReturnHome())));
            fields.Add(new EmailTextToken("WebSiteUrl", WebUtils.FullPath(HostPath, SiteUrls.Instance().Home())));

            return fields;
        }

        /// <summary>
        /// 获取用户字段
        /// </summary>
        /// <param name="user">用户</param>
        public static List<EmailTextToken> GetUserFields(User user)
        {
            List<EmailTextToken> fields = new List<EmailTextToken>();
            fields.Add(new EmailTextToken("UserName", user.UserName));
            fields.Add(new EmailTextToken("DisplayName", user.DisplayName));
            fields.Add(new EmailTextToken("PublicEmail", user.PublicEmail));
            fields.Add(new EmailTextToken("LastLogin", Formatter.FormatFriendlyDate(user.LastActivity)));

            HttpContext context = HttpContext.Current;
            string HostPath = WebUtils.HostPath(context.Request.Url);
            fields.Add(new EmailTextToken("ProfileUrl", WebUtils.FullPath(HostPath, SiteUrls.Instance().UserEditProfile(user))));
            fields.Add(new EmailTextToken("PasswordChange", WebUtils.FullPath(HostPath, SiteUrls.Instance().UserChangePassword(user))));

            // The Password token is added only when the user object carries a password, so
            // templates that reference it get no value otherwise.
            if (user.Password != null)
                fields.Add(new EmailTextToken("Password", user.Password));

            return fields;
        }
    }
}

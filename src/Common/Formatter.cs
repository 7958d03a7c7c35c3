/*
 * Turns user-typed plain text into HTML for storage, and produces short display strings for dates
 * and byte counts. The four storage methods all go through ConvertPlainTextForStorage and differ
 * only in whether line breaks become <br /> and whether URLs become links. The date text depends
 * on the current local time and on the site's configured date format.
 */
using System;
using System.Text.RegularExpressions;
using System.Web;

namespace DalroNia.Common
{
    /// <summary>
    /// 格式化：用户输入的纯文本转为可保存、可显示的HTML；友好的日期与文件大小
    /// </summary>
    public static class Formatter
    {
        /// <summary>
        /// Matches http, https and ftp addresses up to whitespace, an angle bracket or a quote, and
        /// skips any address that directly follows a quote, = or &gt;.
        /// </summary>
        private static readonly Regex urlRegex = new Regex(@"(?<![""'=>])\b((https?|ftp)://[^\s<>""']+)", RegexOptions.Compiled | RegexOptions.IgnoreCase);
        /// <summary>
        /// CRLF is tried first, so a Windows line break yields one replacement instead of two.
        /// </summary>
        private static readonly Regex lineBreakRegex = new Regex(@"\r\n|\r|\n", RegexOptions.Compiled);

        #region 纯文本

        /// <summary>
        /// 把用户输入的纯文本转为可保存的HTML：编码HTML字符
        /// </summary>
        /// <param name="plainText">纯文本</param>
        /// <param name="keepLineBreaks">是否把换行转为&lt;br /&gt;（否则换行变为空格）</param>
        /// <param name="resolveUrls">是否把网址转为链接</param>
        public static string ConvertPlainTextForStorage(string plainText, bool keepLineBreaks, bool resolveUrls)
        {
            if (string.IsNullOrEmpty(plainText))
                return string.Empty;

            // Encoding runs before the line and URL steps, so the user's own < and > stay text and
            // the only markup is the <br /> tags and links added afterwards.
            string html = HttpUtility.HtmlEncode(plainText.Trim());
            html = lineBreakRegex.Replace(html, keepLineBreaks ? "<br />" : " ");
            if (resolveUrls)
                html = ResolveUrls(html);
            return html;
        }

        /// <summary>
        /// 单行纯文本（如标题、名称）：编码HTML字符，去除换行
        /// </summary>
        public static string FormatSingleLinePlainTextForStorage(string plainText)
        {
            return ConvertPlainTextForStorage(plainText, false, false);
        }

        /// <summary>
        /// 多行纯文本（如描述）：编码HTML字符，换行转为&lt;br /&gt;
        /// </summary>
        /// <param name="resolveUrls">是否把网址转为链接</param>
        public static string FormatMultiLinePlainTextForStorage(string plainText, bool resolveUrls)
        {
            return ConvertPlainTextForStorage(plainText, true, resolveUrls);
        }

        /// <summary>
        /// 纯文本评论：编码HTML字符，换行转为&lt;br /&gt;，网址转为链接
        /// </summary>
        public static string FormatPlainTextComment(string plainText)
        {
            return ConvertPlainTextForStorage(plainText, true, true);
        }

        private static string ResolveUrls(string html)
        {
            return urlRegex.Replace(html, "<a href=\"$1\" target=\"_blank\" rel=\"nofollow\">$1</a>");
        }

        #endregion

        #region 日期与文件大小

        /// <summary>
        /// 友好的日期：刚才、n分钟前、n小时前、昨天 HH:mm，更早的按站点的日期格式
        /// </summary>
        public static string FormatFriendlyDate(DateTime date)
        {
            DateTime now = DateTime.Now;
            TimeSpan span = now - date;
            // A date later than now is shown in full instead of as a negative count.
            if (span < TimeSpan.Zero)
                return date.ToString(SiteSettingsManager.GetSiteSettings().DateFormat + " HH:mm");
            if (span.TotalMinutes < 1)
                return "刚才";
            if (span.TotalHours < 1)
                return string.Format("{0}分钟前", (int)span.TotalMinutes);
            // Hours are truncated, e.g. 08:05 seen at 10:30 on the same day gives 2小时前; a date
            // more than an hour old from an earlier day falls through to the next checks.
            if (date.Date == now.Date)
                return string.Format("{0}小时前", (int)span.TotalHours);
            if (date.Date == now.Date.AddDays(-1))
                return "昨天 " + date.ToString("HH:mm");
            return date.ToString(SiteSettingsManager.GetSiteSettings().DateFormat + " HH:mm");
        }

        /// <summary>
        /// 友好的文件大小，如 512 B、1.5 KB、2.35 MB
        /// </summary>
        /// <param name="fileSize">字节数</param>
        public static string FormatFriendlyFileSize(double fileSize)
        {
            if (fileSize < 1024)
                return string.Format("{0} B", fileSize);
            if (fileSize < 1024 * 1024)
                return string.Format("{0:0.##} KB", fileSize / 1024);
            if (fileSize < 1024 * 1024 * 1024)
                return string.Format("{0:0.##} MB", fileSize / (1024 * 1024));
            return string.Format("{0:0.##} GB", fileSize / (1024 * 1024 * 1024));
        }

        #endregion
    }
}

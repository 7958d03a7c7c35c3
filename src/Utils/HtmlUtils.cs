/*
 * Turns HTML into plain text with four precompiled patterns. StripAllTags removes script and style
 * blocks with their content and then every other tag, either collapsing whitespace or turning
 * line-break tags into newlines. StripForPreview and TrimHtml build on the single-space form,
 * adding entity decoding or length trimming, while StripHtmlXmlTags only deletes tags.
 */
using System;
using System.Text.RegularExpressions;
using System.Web;

namespace DalroNia.Utils
{
    /// <summary>
    /// HTML处理的工具方法：去除标签、截取摘要
    /// </summary>
    public static class HtmlUtils
    {
        /// <summary>
        /// A tag is any &lt; up to the next &gt;; a lone &lt; with no later &gt; stays as text.
        /// </summary>
        private static readonly Regex tagRegex = new Regex(@"<[^>]*>", RegexOptions.Compiled);
        private static readonly Regex scriptOrStyleRegex = new Regex(@"<(script|style)[^>]*>.*?</\1\s*>", RegexOptions.Compiled | RegexOptions.IgnoreCase | RegexOptions.Singleline);
        private static readonly Regex lineBreakTagRegex = new Regex(@"<\s*br\s*/?\s*>|<\s*/\s*(p|div|li|tr|h[1-6])\s*>", RegexOptions.Compiled | RegexOptions.IgnoreCase);
        private static readonly Regex whitespaceRegex = new Regex(@"\s+", RegexOptions.Compiled);

        /// <summary>
        /// 去除HTML中的全部标签（包括脚本与样式的内容），不保留换行
        /// </summary>
        public static string StripAllTags(string rawHtml)
        {
            return StripAllTags(rawHtml, false);
        }

        /// <summary>
        /// 去除HTML中的全部标签（包括脚本与样式的内容）
        /// </summary>
        /// <param name="keepLineBreaks">是否把&lt;br /&gt;与段落结束转为换行符</param>
        public static string StripAllTags(string rawHtml, bool keepLineBreaks)
        {
            if (string.IsNullOrEmpty(rawHtml))
                return rawHtml;

            // Script and style bodies go first, so their code or CSS is not left behind when the
            // bare tags are removed.
            string text = scriptOrStyleRegex.Replace(rawHtml, string.Empty);
            if (keepLineBreaks)
                text = lineBreakTagRegex.Replace(text, "\n");
            // Without line breaks, every tag becomes a space so adjacent blocks do not merge:
            // <p>a</p><p>b</p> gives " a  b ", and then "a b" after collapsing and trimming.
            text = tagRegex.Replace(text, keepLineBreaks ? string.Empty : " ");
            // Collapses only in this mode, since \s would also remove the newlines kept above.
            if (!keepLineBreaks)
                text = whitespaceRegex.Replace(text, " ");
            return text.Trim();
        }

        /// <summary>
        /// 去除HTML/XML标签，保留其中的文字
        /// </summary>
        public static string StripHtmlXmlTags(string content)
        {
            if (string.IsNullOrEmpty(content))
                return content;
            // No replacement space and no script removal here, so a<b>c becomes ac and script code
            // stays as text.
            return tagRegex.Replace(content, string.Empty);
        }

        /// <summary>
        /// 生成预览用的纯文本：去除标签、解码实体、合并空白
        /// </summary>
        public static string StripForPreview(string content)
        {
            if (string.IsNullOrEmpty(content))
                return content;
            string text = StripAllTags(content, false);
            // Decoding comes after stripping, so an encoded &lt;b&gt; ends up as literal <b> text
            // instead of being removed as a tag.
            text = HttpUtility.HtmlDecode(text);
            // Collapsing again catches whitespace produced by decoding, such as &nbsp;, which \s
            // matches as a Unicode space.
            return whitespaceRegex.Replace(text, " ").Trim();
        }

        /// <summary>
        /// 去除标签后截取指定长度的文字（超出部分以"..."表示）；不截断字符实体（如&amp;amp;）
        /// </summary>
        /// <param name="rawHtml">HTML内容</param>
        /// <param name="charLimit">最多保留的字符数</param>
        public static string TrimHtml(string rawHtml, int charLimit)
        {
            // Unlike the other methods, null input gives an empty string here.
            if (string.IsNullOrEmpty(rawHtml))
                return string.Empty;

            string text = StripAllTags(rawHtml, false);
            // A charLimit of zero or less means no limit.
            if (charLimit <= 0 || text.Length <= charLimit)
                return text;

            int length = charLimit;
            // If the last & before the cut starts an entity whose ; lies at or past the cut and
            // within 10 characters, the cut moves back to the &. For ab&amp;cd with limit 4, & is
            // at 2 and ; is at 6, so the result is ab....
            int entityStart = text.LastIndexOf('&', length - 1);
            if (entityStart >= 0 && text.IndexOf(';', entityStart) >= length && text.IndexOf(';', entityStart) - entityStart <= 10)
                length = entityStart;
            // The ... is appended beyond charLimit, so the output can be up to three characters
            // longer.
            return text.Substring(0, length) + "...";
        }
    }
}

/*
 * Removes unwanted markup from submitted HTML in up to two stages. With filterScripts, it deletes
 * listed elements, on-event attributes and script-scheme URLs using regular expressions. With
 * filterAllTags, it then reduces the result to text through HtmlUtils.StripAllTags. Null or empty
 * input is returned unchanged.
 */
using System.Text.RegularExpressions;

namespace DalroNia.Utils
{
    /// <summary>
    /// 清理用户提交的HTML
    /// </summary>
    public static class HtmlScrubber
    {
        /// <summary>
        /// The first alternative removes a listed element and everything up to its matching close
        /// tag (backreference \1, lazy so the nearest close wins); the second removes an unclosed
        /// or self-closing opening tag with the same names.
        /// </summary>
        private static readonly Regex DangerousElements = new Regex(@"<(script|style|iframe|frame|frameset|object|embed|applet|form|meta|link)\b[^>]*>.*?</\1\s*>|<(script|style|iframe|frame|frameset|object|embed|applet|form|meta|link)\b[^>]*/?>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        private static readonly Regex EventAttributes = new Regex(@"[\s/]+on[a-z]+\s*=\s*(""[^""]*""|'[^']*'|[^\s>]+)", RegexOptions.IgnoreCase);
        private static readonly Regex ScriptUrls = new Regex(@"(href|src)\s*=\s*([""']?)\s*(javascript|vbscript):", RegexOptions.IgnoreCase);

        /// <summary>
        /// 清理HTML
        /// </summary>
        /// <param name="html">HTML内容</param>
        /// <param name="filterAllTags">是否去掉全部标签（只留文本）</param>
        /// <param name="filterScripts">是否去掉脚本、内嵌对象、事件属性与脚本链接</param>
        public static string Clean(string html, bool filterAllTags, bool filterScripts)
        {
            if (string.IsNullOrEmpty(html))
                return html;

            if (filterScripts)
            {
                string previous;
                // Repeats until nothing changes, because a removal can join the surrounding text
                // into a new match: <scr<script></script>ipt> loses the inner pair and leaves
                // <script>, which the next pass removes.
                do
                {
                    previous = html;
                    html = DangerousElements.Replace(html, string.Empty);
                }
                while (html != previous);
                // Removes an on-name attribute together with its double-quoted, single-quoted or
                // bare value and the whitespace or slash before it.
                html = EventAttributes.Replace(html, string.Empty);
                // Keeps the attribute and its quote but replaces the scheme with #, so
                // href="javascript:go()" becomes href="#go()".
                html = ScriptUrls.Replace(html, "$1=$2#");
            }

            if (filterAllTags)
                html = HtmlUtils.StripAllTags(html);

            return html;
        }
    }
}

/*
 * Replaces emoticon codes in text with img tags, using the entries of a configuration section. The
 * section is fetched on every call. Entries are applied one after another in their document order,
 * each on the already transformed text.
 */
using System.Web;
using System.Xml;

using DalroNia.Configuration;
using DalroNia.Utils;

namespace DalroNia.Common
{
    /// <summary>
    /// 表情：PRIBENIX.config 的 DalroNia/Emoticons 节中 &lt;add code="" url="" title="" /&gt; 列出的表情代码转换成图片
    /// </summary>
    public static class Smilies
    {
        /// <summary>
        /// 把内容中的表情代码转换成表情图片
        /// </summary>
        public static string EmoticonTransforms(string text)
        {
            if (string.IsNullOrEmpty(text))
                return text;

            XmlNode section = PRIBENIXConfig.Instance().GetConfigSection("DalroNia/Emoticons");
            if (section == null)
                return text;

            foreach (XmlNode node in section.ChildNodes)
            {
                // Non-add nodes and entries missing code or url are ignored. An empty code is
                // skipped too, because String.Replace throws ArgumentException for an empty search
                // string.
                if (node.Name != "add" || node.Attributes["code"] == null || node.Attributes["url"] == null)
                    continue;
                string code = node.Attributes["code"].Value;
                if (string.IsNullOrEmpty(code))
                    continue;
                // Without a title attribute, the code itself becomes the alt text. For example,
                // code ":)" gives alt=":)".
                string title = node.Attributes["title"] == null ? code : node.Attributes["title"].Value;
                // Replace is ordinal and case-sensitive, and every occurrence is substituted. The
                // url is resolved through WebUtils and the title is attribute-encoded before
                // insertion.
                text = text.Replace(code, string.Format("<img src=\"{0}\" alt=\"{1}\" />",
                    WebUtils.ResolveUrl(node.Attributes["url"].Value), HttpUtility.HtmlAttributeEncode(title)));
            }
            return text;
        }
    }
}

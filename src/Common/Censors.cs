/*
 * Replaces configured words in text. Each call to CensorPost reads the DalroNia/Censorships
 * section again and applies each word in turn with a plain, case-sensitive string replace.
 */
using System.Collections.Generic;
using System.Xml;

using DalroNia.Configuration;

namespace DalroNia.Common
{
    /// <summary>
    /// 敏感词过滤：PRIBENIX.config 的 DalroNia/Censorships 节中 &lt;add word="" replacement="" /&gt; 列出的词被替换
    /// </summary>
    public static class Censors
    {
        /// <summary>
        /// 替换内容中的敏感词
        /// </summary>
        public static string CensorPost(string text)
        {
            if (string.IsNullOrEmpty(text))
                return text;

            // Replacements run in sequence on the running text, so a later word can match text
            // that an earlier replacement produced.
            foreach (KeyValuePair<string, string> censorship in GetCensorships())
                text = text.Replace(censorship.Key, censorship.Value);
            return text;
        }

        /// <summary>
        /// 敏感词及其替换文字
        /// </summary>
        private static Dictionary<string, string> GetCensorships()
        {
            Dictionary<string, string> censorships = new Dictionary<string, string>();
            XmlNode section = PRIBENIXConfig.Instance().GetConfigSection("DalroNia/Censorships");
            if (section == null)
                return censorships;

            foreach (XmlNode node in section.ChildNodes)
            {
                // Nodes other than add, and entries with a missing or empty word, are skipped,
                // since Replace throws on an empty search string. A repeated word keeps its last
                // replacement, and a missing replacement becomes "***".
                if (node.Name != "add" || node.Attributes["word"] == null || string.IsNullOrEmpty(node.Attributes["word"].Value))
                    continue;
                XmlAttribute replacement = node.Attributes["replacement"];
                censorships[node.Attributes["word"].Value] = replacement == null ? "***" : replacement.Value;
            }
            return censorships;
        }
    }
}

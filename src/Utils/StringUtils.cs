/*
 * Static string helpers that shorten text with a suffix, strip SQL quote, comment and separator
 * tokens plus "exec sp…/xp…" calls from keywords, and drop characters XML 1.0 forbids; each
 * returns null or empty input unchanged.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;

namespace DalroNia.Utils
{
    /// <summary>
    /// 字符串处理的工具方法
    /// </summary>
    public static class StringUtils
    {
        private static readonly Regex sqlQuoteOrCommentRegex = new Regex(@"(%27)|(')|(--)|(/\*)|(\*/)|(;)", RegexOptions.Compiled | RegexOptions.IgnoreCase);
        /// <summary>
        /// Needs whitespace before "exec", then spaces or '+' before a name starting with sp or xp.
        /// </summary>
        private static readonly Regex sqlProcedureRegex = new Regex(@"\s+exec(\s|\+)+(s|x)p\w+", RegexOptions.Compiled | RegexOptions.IgnoreCase);

        /// <summary>
        /// 截取字符串，超出部分以"..."表示
        /// </summary>
        public static string Trim(string rawString, int charLimit)
        {
            return Trim(rawString, charLimit, "...");
        }

        /// <summary>
        /// 截取字符串
        /// </summary>
        /// <param name="rawString">原字符串</param>
        /// <param name="charLimit">最多保留的字符数</param>
        /// <param name="appendString">超出时附加在末尾的字符串</param>
        public static string Trim(string rawString, int charLimit, string appendString)
        {
            // A limit of zero or less turns shortening off; the suffix is added on top of the
            // limit, so "abcdef" with limit 3 gives "abc...", six characters.
            if (string.IsNullOrEmpty(rawString) || charLimit <= 0 || rawString.Length <= charLimit)
                return rawString;
            return rawString.Substring(0, charLimit) + appendString;
        }

        /// <summary>
        /// 去除可用于SQL注入的字符（引号、注释、语句分隔符）及对扩展存储过程的调用，用于拼接到SQL中的查询关键字
        /// </summary>
        public static string StripSQLInjection(string sql)
        {
            if (string.IsNullOrEmpty(sql))
                return sql;
            // Runs before the procedure pattern: "a; exec xp_cmdshell" loses ';' here, then " exec
            // xp_cmdshell" in the next step, leaving "a".
            sql = sqlQuoteOrCommentRegex.Replace(sql, string.Empty);
            sql = sqlProcedureRegex.Replace(sql, string.Empty);
            return sql;
        }

        /// <summary>
        /// 去除XML 1.0中不允许出现的字符
        /// </summary>
        public static string CleanInvalidCharsForXML(string input)
        {
            if (string.IsNullOrEmpty(input))
                return input;

            StringBuilder output = new StringBuilder(input.Length);
            for (int i = 0; i < input.Length; i++)
            {
                char c = input[i];
                // A valid surrogate pair is copied whole and ++i skips its low half; a lone
                // surrogate fails both branches and is dropped.
                if (char.IsHighSurrogate(c) && i + 1 < input.Length && char.IsLowSurrogate(input[i + 1]))
                {
                    output.Append(c).Append(input[++i]);
                }
                else if (c == 0x9 || c == 0xA || c == 0xD || (c >= 0x20 && c <= 0xD7FF) || (c >= 0xE000 && c <= 0xFFFD))
                {
                    output.Append(c);
                }
            }
            return output.ToString();
        }
    }
}

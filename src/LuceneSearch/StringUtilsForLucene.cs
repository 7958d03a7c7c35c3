/*
 * Prepares user text for Lucene queries: special query characters become spaces, company names
 * lose one common legal suffix, and a check tells whether text starts with an ASCII letter or
 * digit.
 */
using System.Text;

namespace DalroNia.LuceneSearch
{
    /// <summary>
    /// 全文搜索用的字符串处理
    /// </summary>
    public static class StringUtilsForLucene
    {
        /// <summary>
        /// Lucene 查询语法中的特殊字符
        /// </summary>
        private static readonly string LuceneSpecialCharacters = "+-&|!(){}[]^\"~*?:\\/";

        /// <summary>
        /// 去掉关键字中 Lucene 查询语法的特殊字符，使其只作为普通词语查询
        /// </summary>
        public static string LuceneKeywordsScrubber(string keywords)
        {
            if (string.IsNullOrEmpty(keywords))
                return keywords;

            // Each special character becomes a space rather than being dropped, so neighbouring
            // words stay apart; "c++ (net)" turns into c, four spaces and net after the final
            // Trim. Null or empty input comes back unchanged.
            StringBuilder sb = new StringBuilder(keywords.Length);
            foreach (char c in keywords)
                sb.Append(LuceneSpecialCharacters.IndexOf(c) >= 0 ? ' ' : c);
            return sb.ToString().Trim();
        }

        /// <summary>
        /// 整理公司名称：去掉特殊字符及“股份有限公司”等通用后缀
        /// </summary>
        public static string CompanyNameScrubber(string companyName)
        {
            string name = LuceneKeywordsScrubber(companyName);
            if (string.IsNullOrEmpty(name))
                return name;

            // Longest suffixes are tried first so 股份有限公司 goes whole rather than only 公司, and at
            // most one suffix is removed; a name equal to a suffix skips that suffix, so 有限公司
            // alone becomes 有限 via 公司.
            foreach (string suffix in new string[] { "股份有限公司", "有限责任公司", "有限公司", "公司" })
            {
                if (name.EndsWith(suffix) && name.Length > suffix.Length)
                    return name.Substring(0, name.Length - suffix.Length).Trim();
            }
            return name;
        }

        /// <summary>
        /// 是否以英文字母或数字开头（可以用前缀查询）
        /// </summary>
        public static bool StartsWithLetterOrDigit(string keywords)
        {
            if (string.IsNullOrEmpty(keywords))
                return false;
            char c = keywords[0];
            // The below-128 limit makes Chinese characters return false even though
            // char.IsLetterOrDigit accepts them.
            return c < 128 && char.IsLetterOrDigit(c);
        }
    }
}

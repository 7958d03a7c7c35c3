/*
 * Exposes the numeric value of FullTextSearchTypes.BlogThread as the string type code used for
 * queue entries.
 */
namespace DalroNia.LuceneSearch
{
    /// <summary>
    /// 日志的全文检索类型（索引队列中日志的类型码，即 FullTextSearchTypes.BlogThread）
    /// </summary>
    public class BlogSearchTypeSettings
    {
        public static readonly string CODE = ((int)FullTextSearchTypes.BlogThread).ToString();
    }
}

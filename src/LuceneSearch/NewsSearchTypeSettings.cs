/*
 * Fixed queue type code for news. Unlike the blog code, it is a literal and not derived from the
 * enum.
 */
namespace DalroNia.LuceneSearch
{
    /// <summary>
    /// 新闻的全文检索类型（索引队列中新闻的类型码）
    /// </summary>
    public class NewsSearchTypeSettings
    {
        public static readonly string CODE = "023101";
    }
}

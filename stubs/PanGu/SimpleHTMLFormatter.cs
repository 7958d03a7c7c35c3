// PanGu 替代品（见 PanGuAnalyzer.cs）：高亮的前后标记。
namespace PanGu.HighLight
{
    /// <summary>
    /// 用 HTML 标记包围命中的词
    /// </summary>
    public class SimpleHTMLFormatter
    {
        /// <param name="preTag">命中词之前的标记</param>
        /// <param name="postTag">命中词之后的标记</param>
        public SimpleHTMLFormatter(string preTag, string postTag)
        {
            PreTag = preTag;
            PostTag = postTag;
        }

        public string PreTag { get; private set; }

        public string PostTag { get; private set; }
    }
}

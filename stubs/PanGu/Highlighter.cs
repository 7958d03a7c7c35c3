// PanGu 替代品（见 PanGuAnalyzer.cs）：高亮，交给 Lucene.Net.Highlighter 完成。
using Lucene.Net.Analysis.PanGu;
using Lucene.Net.Index;
using Lucene.Net.Search;
using Lucene.Net.Search.Highlight;

namespace PanGu.HighLight
{
    /// <summary>
    /// 关键字高亮：用 Segment 切分关键字，在正文中找出得分最高的一段并标记命中的词
    /// </summary>
    public class Highlighter
    {
        private const string FieldName = "content";
        private readonly SimpleHTMLFormatter formatter;
        private readonly Segment segment;

        public Highlighter(SimpleHTMLFormatter formatter, Segment segment)
        {
            this.formatter = formatter;
            this.segment = segment;
            FragmentSize = 50;
        }

        /// <summary>
        /// 摘要的字符数
        /// </summary>
        public int FragmentSize { get; set; }

        /// <summary>
        /// 取得包含关键字的最佳摘要；没有命中时返回空字符串
        /// </summary>
        public string GetBestFragment(string keywords, string content)
        {
            if (string.IsNullOrEmpty(keywords) || string.IsNullOrEmpty(content))
                return string.Empty;

            BooleanQuery query = new BooleanQuery();
            foreach (WordInfo word in segment.DoSegment(keywords, null, null))
                query.Add(new TermQuery(new Term(FieldName, word.Word)), Occur.SHOULD);
            if (query.Clauses.Count == 0)
                return string.Empty;

            Lucene.Net.Search.Highlight.Highlighter highlighter = new Lucene.Net.Search.Highlight.Highlighter(
                new Lucene.Net.Search.Highlight.SimpleHTMLFormatter(formatter.PreTag, formatter.PostTag), new QueryScorer(query, FieldName));
            highlighter.TextFragmenter = new SimpleFragmenter(FragmentSize);

            using (PanGuAnalyzer analyzer = new PanGuAnalyzer())
            {
                return highlighter.GetBestFragment(analyzer, FieldName, content) ?? string.Empty;
            }
        }
    }
}

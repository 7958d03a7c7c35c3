/*
 * Hands one PanGuAnalyzer instance back for every field name, reusing token stream components
 * under Lucene's global reuse strategy.
 */
using Lucene.Net.Analysis;
using Lucene.Net.Analysis.PanGu;

namespace DalroNia.LuceneSearch.Analysis
{
    /// <summary>
    /// 词库分析器：按词库切分中文（交给盘古分析器，即 SmartCn 的词库分词），英文转为小写
    /// </summary>
    public class ThesaurusAnalyzer : AnalyzerWrapper
    {
        private readonly Analyzer analyzer = new PanGuAnalyzer();

        public ThesaurusAnalyzer()
            : base(Analyzer.GLOBAL_REUSE_STRATEGY)
        {
        }

        protected override Analyzer GetWrappedAnalyzer(string fieldName)
        {
            return analyzer;
        }
    }
}

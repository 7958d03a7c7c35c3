// PanGu 替代品：盘古分词（PanGu，中文分词与高亮组件）没有可用的程序包，
// 此处只提供本产品代码调用到的成员，分词交给 Lucene.Net.Analysis.SmartCn（4.8.0-beta00017）的 HMMChineseTokenizer 完成。
using System.IO;
using Lucene.Net.Analysis.Cn.Smart;
using Lucene.Net.Analysis.Core;
using Lucene.Net.Util;

namespace Lucene.Net.Analysis.PanGu
{
    /// <summary>
    /// 盘古中文分析器：分词交给 SmartCn 的 HMMChineseTokenizer，英文如盘古一样只转小写、不做词干还原；
    /// originalResult 为 true 时不分词（整段文本作为一个小写的词条）
    /// </summary>
    public class PanGuAnalyzer : AnalyzerWrapper
    {
        private readonly bool originalResult;
        private readonly Analyzer analyzer;

        /// <summary>
        /// 分词的中文分析器
        /// </summary>
        public PanGuAnalyzer()
            : this(false)
        {
        }

        /// <param name="originalResult">是否保持原文不分词</param>
        public PanGuAnalyzer(bool originalResult)
            : base(Analyzer.GLOBAL_REUSE_STRATEGY)
        {
            this.originalResult = originalResult;
            if (originalResult)
                analyzer = new UnTokenizedAnalyzer();
            else
                analyzer = new SegmentedAnalyzer();
        }

        protected override Analyzer GetWrappedAnalyzer(string fieldName)
        {
            return analyzer;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                analyzer.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// 分词：SmartCn 的 HMMChineseTokenizer 切分，转为小写，去掉 SmartCn 的停用词（标点）
        /// </summary>
        private class SegmentedAnalyzer : Analyzer
        {
            protected override TokenStreamComponents CreateComponents(string fieldName, TextReader reader)
            {
                Tokenizer tokenizer = new HMMChineseTokenizer(reader);
                TokenStream result = new LowerCaseFilter(LuceneVersion.LUCENE_48, tokenizer);
                return new TokenStreamComponents(tokenizer, new StopFilter(LuceneVersion.LUCENE_48, result, SmartChineseAnalyzer.DefaultStopSet));
            }
        }

        /// <summary>
        /// 不分词：整段文本为一个词条，转为小写
        /// </summary>
        private class UnTokenizedAnalyzer : Analyzer
        {
            protected override TokenStreamComponents CreateComponents(string fieldName, TextReader reader)
            {
                Tokenizer tokenizer = new KeywordTokenizer(reader);
                return new TokenStreamComponents(tokenizer, new LowerCaseFilter(LuceneVersion.LUCENE_48, tokenizer));
            }
        }
    }
}

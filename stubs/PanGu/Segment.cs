// PanGu 替代品（见 PanGuAnalyzer.cs）：分词，交给 SmartCn 完成。
using System.Collections.Generic;
using System.IO;
using Lucene.Net.Analysis;
using Lucene.Net.Analysis.PanGu;
using Lucene.Net.Analysis.TokenAttributes;
using PanGu.Match;

namespace PanGu
{
    /// <summary>
    /// 分词器：用与索引相同的分析器（PanGuAnalyzer）切分文本
    /// </summary>
    public class Segment
    {
        /// <summary>
        /// 分词
        /// </summary>
        /// <param name="text">要切分的文本</param>
        /// <param name="options">分词选项</param>
        /// <param name="parameter">各类词条的权重</param>
        public ICollection<WordInfo> DoSegment(string text, MatchOptions options, MatchParameter parameter)
        {
            List<WordInfo> words = new List<WordInfo>();
            if (string.IsNullOrEmpty(text))
                return words;
            if (options == null)
                options = new MatchOptions { IgnoreCapital = true };
            if (parameter == null)
                parameter = new MatchParameter();

            using (Analyzer analyzer = new PanGuAnalyzer())
            using (TokenStream stream = analyzer.GetTokenStream(string.Empty, new StringReader(text)))
            {
                ICharTermAttribute term = stream.AddAttribute<ICharTermAttribute>();
                IOffsetAttribute offset = stream.AddAttribute<IOffsetAttribute>();
                stream.Reset();
                while (stream.IncrementToken())
                {
                    // Only IgnoreCapital is read, and only five MatchParameter ranks. PanGu's
                    // other options and ranks change nothing here.
                    string word = options.IgnoreCapital ? term.ToString() : text.Substring(offset.StartOffset, offset.EndOffset - offset.StartOffset);
                    words.Add(new WordInfo { Word = word, Rank = GetRank(word, parameter), Position = offset.StartOffset });
                }
                stream.End();
            }
            return words;
        }

        /// <summary>
        /// 按词类取权重：多字中文词、单字、英文、数字、其他
        /// </summary>
        private static int GetRank(string word, MatchParameter parameter)
        {
            bool allLetters = true, allDigits = true, allChinese = true;
            foreach (char c in word)
            {
                allLetters &= (c < 128 && char.IsLetter(c));
                allDigits &= char.IsDigit(c);
                allChinese &= (c >= 0x4e00 && c <= 0x9fff);
            }

            if (allChinese)
                return word.Length > 1 ? parameter.BestRank : parameter.SingleRank;
            if (allLetters)
                return parameter.EnglishRank;
            if (allDigits)
                return parameter.NumericRank;
            return parameter.SymbolRank;
        }
    }
}

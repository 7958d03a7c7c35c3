// PanGu 替代品（见 PanGuAnalyzer.cs）：各类词条的权重。
namespace PanGu.Match
{
    /// <summary>
    /// 分词匹配时各种词条的权重值
    /// </summary>
    public class MatchParameter
    {
        public MatchParameter()
        {
            UnknowRank = 1;
            BestRank = 5;
            SecRank = 3;
            ThirdRank = 2;
            SingleRank = 1;
            NumericRank = 1;
            EnglishRank = 5;
            EnglishLowerRank = 3;
            EnglishStemRank = 2;
            SymbolRank = 1;
            SimplifiedTraditionalRank = 1;
            SynonymRank = 1;
            WildcardRank = 1;
            CustomRuleAssemblyFileName = string.Empty;
            CustomRuleFullClassName = string.Empty;
        }

        /// <summary>
        /// Segment reads only BestRank, SingleRank, EnglishRank, NumericRank and SymbolRank; the
        /// other weights and settings have no effect in this stub, unlike in PanGu.
        /// </summary>
        public int UnknowRank { get; set; }

        /// <summary>
        /// 多字中文词
        /// </summary>
        public int BestRank { get; set; }
        public int SecRank { get; set; }
        public int ThirdRank { get; set; }

        /// <summary>
        /// 单字
        /// </summary>
        public int SingleRank { get; set; }

        /// <summary>
        /// 数字
        /// </summary>
        public int NumericRank { get; set; }

        /// <summary>
        /// 英文词
        /// </summary>
        public int EnglishRank { get; set; }
        public int EnglishLowerRank { get; set; }
        public int EnglishStemRank { get; set; }

        /// <summary>
        /// 符号及其他
        /// </summary>
        public int SymbolRank { get; set; }
        public int SimplifiedTraditionalRank { get; set; }
        public int SynonymRank { get; set; }
        public int WildcardRank { get; set; }
        public int FilterEnglishLength { get; set; }
        public int FilterNumericLength { get; set; }
        public string CustomRuleAssemblyFileName { get; set; }
        public string CustomRuleFullClassName { get; set; }
    }
}

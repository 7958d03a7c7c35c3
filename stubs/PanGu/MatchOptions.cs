// PanGu 替代品（见 PanGuAnalyzer.cs）：分词选项。
namespace PanGu.Match
{
    /// <summary>
    /// 分词选项。SmartCn 总是忽略空格并去掉标点；IgnoreCapital 决定输出分析后的小写词还是原文
    /// </summary>
    public class MatchOptions
    {
        /// <summary>
        /// Segment reads only IgnoreCapital; the other switches change nothing in this stub, unlike
        /// in PanGu.
        /// </summary>
        public bool ChineseNameIdentify { get; set; }
        public bool FrequencyFirst { get; set; }
        public bool MultiDimensionality { get; set; }
        public bool EnglishMultiDimensionality { get; set; }
        public bool FilterStopWords { get; set; }
        public bool IgnoreSpace { get; set; }
        public bool ForceSingleWord { get; set; }
        public bool TraditionalChineseEnabled { get; set; }
        public bool OutputSimplifiedTraditional { get; set; }
        public bool UnknownWordIdentify { get; set; }
        public bool FilterEnglish { get; set; }
        public bool FilterNumeric { get; set; }

        /// <summary>
        /// 忽略大小写：输出与索引相同的小写词条
        /// </summary>
        public bool IgnoreCapital { get; set; }
        public bool EnglishSegment { get; set; }
        public bool SynonymOutput { get; set; }
        public bool WildcardOutput { get; set; }
        public bool WildcardSegment { get; set; }
    }
}

// PanGu 替代品（见 PanGuAnalyzer.cs）：分词结果中的一个词。
namespace PanGu
{
    /// <summary>
    /// 分词结果中的词
    /// </summary>
    public class WordInfo
    {
        /// <summary>
        /// 词
        /// </summary>
        public string Word { get; set; }

        /// <summary>
        /// 权重（取自 MatchParameter 中对应词类的权重）
        /// </summary>
        public int Rank { get; set; }

        /// <summary>
        /// 在原文中的位置
        /// </summary>
        public int Position { get; set; }
    }
}

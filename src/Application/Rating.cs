using System;

namespace DalroNia.Application
{
    /// <summary>
    /// 一次评分
    /// </summary>
    [Serializable]
    public class Rating
    {
        /// <summary>
        /// 评分者
        /// </summary>
        public int UserID { get; set; }

        /// <summary>
        /// 评分者名称
        /// </summary>
        public string Author { get; set; }

        /// <summary>
        /// 被评分的内容ID
        /// </summary>
        public int ItemID { get; set; }

        /// <summary>
        /// 分值
        /// </summary>
        public int Rate { get; set; }
    }
}

/*
 * Data for one feed item as RssDocument.WriteItem writes it. PubDate is converted to UTC there,
 * and ReplyCount is output only when the document enables extension namespaces.
 */
using System;

namespace DalroNia.Rss
{
    /// <summary>
    /// RSS 项
    /// </summary>
    public class RssItem
    {
        public string Title { get; set; }

        public string Link { get; set; }

        public string Author { get; set; }

        public DateTime PubDate { get; set; }

        public RssGuid Guid { get; set; }

        /// <summary>
        /// 评论页的地址
        /// </summary>
        public string Comments { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// 评论数（slash:comments）
        /// </summary>
        public int ReplyCount { get; set; }
    }
}

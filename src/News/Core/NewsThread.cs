/*
 * Serializable data carrier for one news item, holding its section, author, text, tags, prefix,
 * audit state, essential flag, post time and last-reply time. No property is validated or
 * defaulted, so Tags stays null until a caller assigns a list.
 */
using System;
using System.Collections.Generic;
using DalroNia.Application;
using DalroNia.Common;

namespace DalroNia.News
{
    /// <summary>
    /// 新闻
    /// </summary>
    [Serializable]
    public class NewsThread
    {
        public int ThreadID { get; set; }

        public int SectionID { get; set; }

        public int UserID { get; set; }

        /// <summary>
        /// 投稿人
        /// </summary>
        public string Contributor { get; set; }

        public string Title { get; set; }

        public string Body { get; set; }

        /// <summary>
        /// 标题前缀
        /// </summary>
        public int PrefixID { get; set; }

        public List<ApplicationTag> Tags { get; set; }

        public AuditingStatuses AuditingStatus { get; set; }

        public bool IsEssential { get; set; }

        public DateTime PostDate { get; set; }

        public DateTime LastRepliedDate { get; set; }
    }
}

/*
 * Serializable event message with author, body, auditing status, host address and posting time.
 * The SQL provider loads it and EventPosts moderates it.
 */
using System;
using DalroNia.Common;

namespace DalroNia.Event
{
    /// <summary>
    /// 活动留言
    /// </summary>
    [Serializable]
    public class EventPost
    {
        public int PostID { get; set; }
        public int EventID { get; set; }
        public int UserID { get; set; }
        public string Author { get; set; }
        public string Body { get; set; }
        public AuditingStatuses AuditingStatus { get; set; }
        public string UserHostAddress { get; set; }
        public DateTime PostDate { get; set; }
    }
}

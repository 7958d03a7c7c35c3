/*
 * Holds a thread's own data on top of the ForumPost it extends: group and category, sale price,
 * reply, hit and view counters, rating sums, lock, sticky, essential and hidden flags, stamp,
 * neighbouring thread IDs and tags. It is marked Serializable and carries no logic beyond its
 * properties.
 */
using System;
using System.Collections.Generic;

namespace DalroNia.Forum
{
    /// <summary>
    /// 论坛主题（即主题贴）
    /// </summary>
    [Serializable]
    public class ForumThread : ForumPost
    {
        #region 属性

        public int GroupID { get; set; }

        public int CategoryID { get; set; }

        /// <summary>
        /// 售价
        /// </summary>
        public int Price { get; set; }

        public DateTime LastRepliedDate { get; set; }

        public string MostRecentPostAuthor { get; set; }

        public int MostRecentPostAuthorID { get; set; }

        public int MostRecentPostID { get; set; }

        public bool IsLocked { get; set; }

        public bool IsEssential { get; set; }

        public bool IsSticky { get; set; }

        public DateTime StickyDate { get; set; }

        public ThreadStatuses ThreadStatus { get; set; }

        public int EmoticonID { get; set; }

        public int HitTimes { get; set; }

        public int ReplyCount { get; set; }

        public int RssViewTimes { get; set; }

        public int RatingSum { get; set; }

        public int TotalRatings { get; set; }

        public bool IsHidden { get; set; }

        public DateTime HighlightDate { get; set; }

        public int StageHitTimes { get; set; }

        public int StampID { get; set; }

        public int PrevThreadID { get; set; }

        public int NextThreadID { get; set; }

        /// <summary>
        /// Starts as an empty list, so Tags is non-null unless a caller assigns null.
        /// </summary>
        private List<string> tags = new List<string>();
        /// <summary>
        /// 标签
        /// </summary>
        public List<string> Tags
        {
            get { return tags; }
            set { tags = value; }
        }

        #endregion
    }
}

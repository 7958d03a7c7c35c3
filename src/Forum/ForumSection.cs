/*
 * Forum section entity holding its own settings, position in the tree and counts, plus lists of
 * child sections and direct moderator names that start empty.
 */
using System;
using System.Collections.Generic;
using DalroNia.Common;

namespace DalroNia.Forum
{
    /// <summary>
    /// 论坛版块
    /// </summary>
    [Serializable]
    public class ForumSection : PRIBENIXEntity
    {
        /// <summary>
        /// A new section starts active, searchable and dated now in local time.
        /// </summary>
        public ForumSection()
        {
            IsActive = true;
            EnaleSearch = true;
            DateCreated = DateTime.Now;
        }

        #region 属性

        public int SectionID { get; set; }

        public int ParentID { get; set; }

        public int GroupID { get; set; }

        public string ParentIDList { get; set; }

        public int ChildCount { get; set; }

        public int Depth { get; set; }

        public string SectionName { get; set; }

        public string Description { get; set; }

        public ForumTypes ForumType { get; set; }

        public int DisplayOrder { get; set; }

        public bool IsActive { get; set; }

        public bool EnaleSearch { get; set; }

        public DateTime DateCreated { get; set; }

        public int ThreadCount { get; set; }

        public int PostCount { get; set; }

        public int TodayPostCount { get; set; }

        public ThreadCategoryStatuses ThreadCategoryStatus { get; set; }

        public string LogoUrl { get; set; }

        public bool EnableAnonymousPosting { get; set; }

        public bool InheriteModerator { get; set; }

        public bool EnableRSS { get; set; }

        public string MostRecentPostAuthor { get; set; }

        public int MostRecentPostAuthorID { get; set; }

        public DateTime MostRecentPostDate { get; set; }

        public int MostRecentPostID { get; set; }

        public string MostRecentPostSubject { get; set; }

        public int MostRecentThreadID { get; set; }

        /// <summary>
        /// 所属圈子（创建圈子默认版块时使用）
        /// </summary>
        public int ClubID { get; set; }

        public bool IsDeletedInDataBase { get; set; }

        #endregion

        #region 子版块及累计

        /// <summary>
        /// Childs and ActivedChilds have no setter and start empty, so they are never null; callers
        /// add to them in place.
        /// </summary>
        private List<ForumSection> childs = new List<ForumSection>();
        public List<ForumSection> Childs
        {
            get { return childs; }
        }

        private List<ForumSection> activedChilds = new List<ForumSection>();
        public List<ForumSection> ActivedChilds
        {
            get { return activedChilds; }
        }

        /// <summary>
        /// The cumulative counts are plain properties; nothing here sums them from Childs.
        /// </summary>
        public int CumulateThreadCount { get; set; }

        public int CumulatePostCount { get; set; }

        public int CumulateChildCount { get; set; }

        /// <summary>
        /// Unlike the child lists, this one can be replaced; ForumPermission.Validate enumerates
        /// it, so it must not be set to null.
        /// </summary>
        private List<string> immediateModeratorUserNames = new List<string>();
        /// <summary>
        /// 直接版主的用户名
        /// </summary>
        public List<string> ImmediateModeratorUserNames
        {
            get { return immediateModeratorUserNames; }
            set { immediateModeratorUserNames = value; }
        }

        #endregion
    }
}

/*
 * Describes one entry of the content index and, in the other direction, one search hit, as a plain
 * holder of settable properties with no logic or validation. Nothing here fills UniqueID or keeps
 * it in step with ApplicationID and ThreadID, so any code that builds an item must set each value
 * itself.
 */
using System;
using DalroNia.Common;

namespace DalroNia.LuceneSearch
{
    /// <summary>
    /// 内容索引中的一项（书签、照片、帖子等），也是内容搜索的结果
    /// </summary>
    public class PostSearchItem
    {
        public int ApplicationID { get; set; }

        /// <summary>
        /// 唯一标识：{ApplicationID}-{ThreadID}
        /// </summary>
        public string UniqueID { get; set; }
        public int UserID { get; set; }
        public int ClubID { get; set; }
        public int SectionID { get; set; }
        public string SectionName { get; set; }
        public int SiteCategoryID { get; set; }
        public int UserCategoryID { get; set; }
        public string UserCategoryName { get; set; }
        public int ThreadID { get; set; }
        public int PostID { get; set; }
        public int SubjectPrefixID { get; set; }
        public string Author { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        /// <summary>
        /// Tags and RelativeUserIDs are arrays that start as null, so readers must allow for a
        /// missing list.
        /// </summary>
        public string[] Tags { get; set; }
        public bool IsPublic { get; set; }
        public bool IsEssential { get; set; }
        public AuditingStatuses AuditingStatus { get; set; }
        public DateTime PostDate { get; set; }
        public DateTime LastUpdatedDate { get; set; }

        /// <summary>
        /// 相关用户（如收藏同一书签的用户），作为 UserID 字段的其他值建立索引
        /// </summary>
        public int[] RelativeUserIDs { get; set; }
    }
}

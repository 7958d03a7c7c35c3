/*
 * Field names that PostIndexServer.ConvertPostSearchItemToDocument writes. Some fields can appear
 * more than once in one document: UserID for the owner and related users, and Tags once per tag.
 */
namespace DalroNia.LuceneSearch
{
    /// <summary>
    /// 内容（帖子）索引中的字段名，各应用共用同一个索引（SearchConfiguration.PostIndexDirectory）
    /// </summary>
    public static class PostIndexFields
    {
        /// <summary>
        /// 唯一标识：{ApplicationID}-{ThreadID}
        /// </summary>
        public const string UniqueID = "UniqueID";
        public const string ApplicationID = "ApplicationID";
        /// <summary>
        /// The owner's UserID is stored. Related users' IDs are indexed under the same name but not
        /// stored, so a term query matches either while a stored read returns only the owner.
        /// </summary>
        public const string UserID = "UserID";
        public const string ClubID = "ClubID";
        public const string SectionID = "SectionID";
        public const string SectionName = "SectionName";
        public const string SiteCategoryID = "SiteCategoryID";
        public const string UserCategoryID = "UserCategoryID";
        public const string UserCategoryName = "UserCategoryName";
        public const string ThreadID = "ThreadID";
        public const string PostID = "PostID";
        public const string SubjectPrefixID = "SubjectPrefixID";
        public const string Author = "Author";
        public const string Subject = "Subject";
        public const string Body = "Body";
        public const string Tags = "Tags";

        /// <summary>
        /// 所有标签连成的一段文本（分词）
        /// </summary>
        public const string TagKeywords = "TagKeywords";
        public const string IsPublic = "IsPublic";
        public const string IsEssential = "IsEssential";
        public const string AuditingStatus = "AuditingStatus";
        public const string PostDate = "PostDate";
        public const string LastUpdatedDate = "LastUpdatedDate";
    }
}

/*
 * Field-name constants for a file index, each equal to its member name. They are static readonly
 * rather than const, so callers read them at run time instead of compiling the values in. For the
 * same reason they cannot be used as switch labels or attribute arguments.
 */
namespace DalroNia.LuceneSearch
{
    /// <summary>
    /// 文件索引的字段名
    /// </summary>
    public static class FileIndexFields
    {
        public static readonly string ThreadID = "ThreadID";
        public static readonly string UserID = "UserID";
        public static readonly string Author = "Author";
        public static readonly string Subject = "Subject";
        public static readonly string Body = "Body";
        public static readonly string Tags = "Tags";
        public static readonly string ContentSize = "ContentSize";
        public static readonly string UserCategoryID = "UserCategoryID";
        public static readonly string SiteCategoryID = "SiteCategoryID";
        public static readonly string PrivacyStatus = "PrivacyStatus";
        public static readonly string AuditingStatus = "AuditingStatus";
        public static readonly string PostDate = "PostDate";
    }
}

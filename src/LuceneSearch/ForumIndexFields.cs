/*
 * Field-name constants for a forum-thread index, each value equal to its member name. Indexing and
 * querying code must use the same strings, so changing a value here changes the field name for
 * both.
 */
namespace DalroNia.LuceneSearch
{
    /// <summary>
    /// 论坛主题索引的字段名
    /// </summary>
    public static class ForumIndexFields
    {
        public static readonly string UserID = "UserID";
        public static readonly string GroupID = "GroupID";
        public static readonly string SectionID = "SectionID";
        public static readonly string ThreadID = "ThreadID";
        public static readonly string PostID = "PostID";
        public static readonly string Author = "Author";
        public static readonly string Subject = "Subject";
        public static readonly string Body = "Body";
        public static readonly string Tags = "Tags";
        public static readonly string PostDate = "PostDate";
        public static readonly string LastUpdatedDate = "LastUpdatedDate";
    }
}

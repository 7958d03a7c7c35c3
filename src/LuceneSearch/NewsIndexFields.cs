/*
 * Defines the names of the fields in a news index entry as shared string constants, and each value
 * equals its member name.
 */
namespace DalroNia.LuceneSearch
{
    /// <summary>
    /// These are static readonly fields rather than const, so referencing code reads the values at
    /// run time and does not compile them in.
    /// </summary>
    public static class NewsIndexFields
    {
        public static readonly string UserID = "UserID";
        public static readonly string SectionID = "SectionID";
        public static readonly string ThreadID = "ThreadID";
        public static readonly string Author = "Author";
        public static readonly string Subject = "Subject";
        public static readonly string Body = "Body";
        public static readonly string SubjectPrefixID = "SubjectPrefixID";
        public static readonly string Tags = "Tags";
        public static readonly string AuditingStatus = "AuditingStatus";
        public static readonly string PostDate = "PostDate";
    }
}

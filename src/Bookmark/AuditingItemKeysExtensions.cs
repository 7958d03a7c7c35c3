using DalroNia.Configuration;

namespace DalroNia.Bookmark
{
    /// <summary>
    /// Extension to keep track of auditing item keys for this application
    /// </summary>
    public static class AuditingItemKeysExtensions
    {
        /// <summary>
        /// Bookmark comment
        /// </summary>
        /// <param name="auditingItemKeys"></param>
        /// <returns></returns>
        public static string BookmarkComment(this AuditingItemKeys auditingItemKeys)
        {
            // The argument is never read. The method only lets callers get this constant key
            // through the AuditingItemKeys instance.
            return "BookmarkComment";
        }

        /// <summary>
        /// Bookmark
        /// </summary>
        /// <param name="auditingItemKeys"></param>
        /// <returns></returns>
        public static string Bookmark(this AuditingItemKeys auditingItemKeys)
        {
            // Constant key, returned whatever instance is passed.
            return "Bookmark";
        }
    }
}

/*
 * Holds two read-only string keys, Photo and PhotoComment, each equal to its own field name.
 */
namespace DalroNia.Gallery
{
    internal struct AuditingItemKeys
    {
        public static readonly string Photo = "Photo";

        public static readonly string PhotoComment = "PhotoComment";
    }
}

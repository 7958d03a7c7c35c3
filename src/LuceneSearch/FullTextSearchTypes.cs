/*
 * Numeric codes for kinds of searchable content; Photo, GalleryPhoto and GalleryThread all share
 * 23, so they compare equal.
 */
namespace DalroNia.LuceneSearch
{
    public enum FullTextSearchTypes
    {
        PersonUser = 1,
        CompanyUser = 2,
        ForumPost = 21,
        BlogThread = 22,
        Photo = 23,
        GalleryPhoto = 23,
        GalleryThread = 23,
        FileThread = 24,
        Bookmark = 25,
        Club = 101,
        Event = 102,
        NewsThread = 103,
        
    }
}

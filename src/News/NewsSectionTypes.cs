/*
 * Section kinds, where Normal is 0 and Announcement is 100.
 */
namespace DalroNia.News
{
    public enum NewsSectionTypes
    {
        Normal = 0,
        Announcement = 100
    }
}

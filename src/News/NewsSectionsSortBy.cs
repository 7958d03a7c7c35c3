/*
 * Section sort orders, from DisplayOrder at 0 through CommentCount at 3.
 */
namespace DalroNia.News
{
    public enum NewsSectionsSortBy
    {
        DisplayOrder = 0,
        MostRecentPostDate = 1,
        ThreadCount = 2,
        CommentCount = 3
    }
}

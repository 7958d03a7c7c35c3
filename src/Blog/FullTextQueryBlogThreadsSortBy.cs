/*
 * Chooses whether full-text blog thread results are ordered by relevance or by creation date.
 */
using System.Web;

namespace DalroNia.Blog
{
    public enum FullTextQueryBlogThreadsSortBy
    {
        Relevance,
        DateCreated
    }
}

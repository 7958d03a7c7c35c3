/*
 * Holds sort, paging and auditing filters for listing public site blog posts.
 * BlogThreads.GetBlogThreads reads it and uses PageSize as the record cap when EnablePaging is
 * false.
 */
using DalroNia.Common;

namespace DalroNia.Blog
{
    /// <summary>
    /// 站点日志的查询条件
    /// </summary>
    public class BlogThreadQuery
    {
        public BlogThreadSortBy SortBy = BlogThreadSortBy.StickyAndMostRecent;

        public SortOrder SortOrder = SortOrder.Descending;

        public int PageSize = 20;

        public int PageIndex = 1;

        public bool EnablePaging = true;

        public AuditingStatusesForDisplay? AuditingStatusForDisplay = null;
    }
}

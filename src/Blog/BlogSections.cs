/*
 * Static helpers that pass blog section creation, updates and lookups to the configured
 * BlogDataProvider. They turn ID blocks from GetBlogSectionIDsSortBy into lists of sections,
 * loading each section with its own call.
 */
using System.Collections.Generic;
using DalroNia.Common;

namespace DalroNia.Blog
{
    /// <summary>
    /// 用户博客的业务逻辑
    /// </summary>
    public static class BlogSections
    {
        /// <summary>
        /// 创建用户的博客
        /// </summary>
        public static BlogSection Create(BlogSection section)
        {
            return BlogDataProvider.Instance().CreateUpdateBlogSection(section, DataProviderAction.Create);
        }

        /// <summary>
        /// 更新用户的博客
        /// </summary>
        public static BlogSection Update(BlogSection section)
        {
            return BlogDataProvider.Instance().CreateUpdateBlogSection(section, DataProviderAction.Update);
        }

        /// <summary>
        /// 获取用户的博客，没有时返回 null
        /// </summary>
        public static BlogSection GetSection(int ownerUserID, bool useCache)
        {
            // Non-positive IDs return null without calling the provider.
            if (ownerUserID <= 0)
                return null;
            return BlogDataProvider.Instance().GetBlogSection(ownerUserID);
        }

        /// <summary>
        /// 按排序方式取前 topNumber 个博客
        /// </summary>
        public static IList<BlogSection> GetTopSectionsSortBy(BlogSectionSortBy sortBy, int topNumber)
        {
            // Only active sections are listed, and sections without content are not filtered out;
            // topNumber caps both the ID block and the IDs taken from it.
            BlockPagingID ids = BlogDataProvider.Instance().GetBlogSectionIDsSortBy(sortBy, topNumber, BlogActiveStatus.IsActive, false);
            return GetSections(ids.GetTopIDs(topNumber));
        }

        /// <summary>
        /// 按排序方式分页获取博客
        /// </summary>
        public static PagingDataSet<BlogSection> GetPagingSectionsSortBy(BlogSectionSortBy sortBy, int pageSize, int pageIndex)
        {
            // The ID block is capped by PrimaryMaxRecords from the configuration, and its
            // TotalRecords becomes the result's total even when some IDs fail to load.
            BlockPagingID ids = BlogDataProvider.Instance().GetBlogSectionIDsSortBy(sortBy, BlogSectionConfiguration.Instance().PrimaryMaxRecords, BlogActiveStatus.IsActive, false);
            PagingDataSet<BlogSection> result = new PagingDataSet<BlogSection>(GetSections(ids.GetPagingIDs(pageSize, pageIndex)));
            result.PageSize = pageSize;
            result.PageIndex = pageIndex;
            result.TotalRecords = ids.TotalRecords;
            return result;
        }

        private static List<BlogSection> GetSections(List<int> ownerUserIDs)
        {
            List<BlogSection> sections = new List<BlogSection>();
            foreach (int id in ownerUserIDs)
            {
                BlogSection section = GetSection(id, true);
                // Missing sections are dropped but the order is kept, so the list can be shorter
                // than the ID list.
                if (section != null)
                    sections.Add(section);
            }
            return sections;
        }
    }
}

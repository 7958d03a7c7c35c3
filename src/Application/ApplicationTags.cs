/*
 * Describes a paged query over application tags: a tag-name filter, a sort field and direction,
 * and paging limits, plus a cache key built from them. Unlike the advertising query, paging is off
 * by default and the page size defaults to 500.
 */
using System;
using DalroNia.Caching;
using DalroNia.Common;
using DalroNia.Configuration;
using DalroNia.Utils;

namespace DalroNia.Application
{
    /// <summary>
    /// For ApplicationTag Query
    /// </summary>
    public class ApplicationTagQuery
    {
        /// <summary>
        /// Stored exactly as set. Only the getter passes it through StringUtils.StripSQLInjection,
        /// so every read, including the cache key, sees the processed text.
        /// </summary>
        private string tagNameFilter = string.Empty;
        /// <summary>
        /// TagNameFilter
        /// </summary>
        public string TagNameFilter
        {
            get { return StringUtils.StripSQLInjection(tagNameFilter); }
            set { tagNameFilter = value; }
        }

        public ApplicationTagsSortBy SortBy = ApplicationTagsSortBy.ItemCount;

        public SortOrder SortOrder = SortOrder.Descending;

        private int pageIndex = 1;
        /// <summary>
        /// Page Index, default value is 1
        /// </summary>
        public int PageIndex
        {
            get
            {
                // Reads below 1 are clamped to 1 without changing the stored value.
                if (pageIndex < 1) return 1;
                return pageIndex;
            }
            set { pageIndex = value; }
        }

        /// <summary>
        /// Page size, default value is 500
        /// </summary>
        public int PageSize = 500;

        public bool EnablePaging = false;

        public int MaxRecords = -1;       

        /// <summary>
        /// Gets cache key of ApplicationTagQuery
        /// </summary>
        public string CacheKey
        {
            get
            {
                // SortBy and SortOrder are written as their integer values, not their names. With
                // the defaults, the key ends in PageIndex:1-PageSize:500-EnablePaging:False.
                return string.Format(
                    "ApplicationTags::TagNameFilter:{0}-SortBy:{1}-SortOrder:{2}-PageIndex:{3}-PageSize:{4}-EnablePaging:{5}",
                    TagNameFilter,
                    (int)SortBy,
                    (int)SortOrder,
                    PageIndex,
                    PageSize,
                    EnablePaging);
            }
        }
    }
}

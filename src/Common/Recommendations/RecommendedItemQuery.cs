/*
 * Filter, sort and paging options for recommended items. Every field feeds into the cache key that
 * RecommendedItems builds.
 */
using System;

namespace DalroNia.Common
{
    /// <summary>
    /// 推荐内容的查询条件
    /// </summary>
    [Serializable]
    public class RecommendedItemQuery
    {
        /// <summary>
        /// 应用ID，小于等于0时不限
        /// </summary>
        public int ApplicationID = -1;

        /// <summary>
        /// 推荐类别，小于等于0时不限
        /// </summary>
        public int CommendTypeID = -1;

        public RecommendeItemsSortBy SortBy = RecommendeItemsSortBy.DateCreated;

        public SortOrder SortOrder = SortOrder.Descending;

        public bool EnablePaging = true;

        public int PageSize = 20;

        private int pageIndex = 1;
        /// <summary>
        /// 页码，从1开始
        /// </summary>
        public int PageIndex
        {
            // Values below 1 read back as 1, so 0 or -3 become page 1, while the stored value
            // stays as set.
            get { return pageIndex < 1 ? 1 : pageIndex; }
            set { pageIndex = value; }
        }
    }
}

/*
 * Orders sections by name, by creation date, or for any other sort key by display order, and flips
 * the result for descending order.
 */
using System;
using System.Collections.Generic;
using DalroNia.Common;

namespace DalroNia.Forum
{
    /// <summary>
    /// 版块比较器（按排序依据及顺序）
    /// </summary>
    public class ForumSectionComparer : IComparer<ForumSection>
    {
        private readonly ForumSectionSortBy sortBy;
        private readonly SortOrder sortOrder;

        public ForumSectionComparer(ForumSectionSortBy sortBy, SortOrder sortOrder)
        {
            this.sortBy = sortBy;
            this.sortOrder = sortOrder;
        }

        public int Compare(ForumSection x, ForumSection y)
        {
            int result;
            switch (sortBy)
            {
                case ForumSectionSortBy.SectionName:
                    // Culture-aware comparison using the current thread culture, so name order can
                    // differ between cultures.
                    result = string.Compare(x.SectionName, y.SectionName, StringComparison.CurrentCulture);
                    break;
                case ForumSectionSortBy.DateCreated:
                    result = x.DateCreated.CompareTo(y.DateCreated);
                    break;
                default:
                    result = x.DisplayOrder.CompareTo(y.DisplayOrder);
                    // Equal display orders fall back to SectionID: at order 5, IDs 3 and 8 put 3
                    // first when ascending.
                    if (result == 0)
                        result = x.SectionID.CompareTo(y.SectionID);
                    break;
            }
            // Negating flips the sign, so a name comparison of -1 becomes 1 and the later name
            // sorts first.
            return sortOrder == SortOrder.Descending ? -result : result;
        }
    }
}

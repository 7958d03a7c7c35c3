/*
 * Holds the filter, sort and paging options for listing file sections and derives a cache key from
 * them. By default it asks for active sections that have content, newest created first, paged
 * twenty at a time.
 */
using DalroNia.Common;
using DalroNia.Configuration;
namespace DalroNia.File
{
    /// <summary>
    /// Section存储细目分类为Section
    /// </summary>
    public class FileSectionQuery
    {
        public FileSectionActiveStatus? ActiveStatus = FileSectionActiveStatus.IsActive;

        public bool OnlyShowHasContent = true;

        public FileSectionsSortBy SortBy = FileSectionsSortBy.DateCreated;

        public SortOrder SortOrder = SortOrder.Descending;

        private int pageIndex = 1;
        public int PageIndex
        {
            get { if (pageIndex < 1) return 1; else return pageIndex; }
            set { pageIndex = value; }
        }

        public int PageSize=20;

        public bool EnablePaging = true;

        public int MaxRecords = -1;


        public string CacheKey
        {
            get {
                // A null ActiveStatus becomes an empty segment, and SortBy and SortOrder are
                // written as their integer values.
                return string.Format("FileSections::ActiveStatus:{0}-OnlyShowHasContent:{1}-SB:{2}-SO:{3}-PI:{4}-PS:{5}-IP:{6}-MaxRecords:{7}", ActiveStatus.HasValue? ActiveStatus.Value.ToString():string.Empty, OnlyShowHasContent, (int)SortBy, (int)SortOrder, PageIndex, PageSize, EnablePaging,MaxRecords);
            
            }
        }


    }
}

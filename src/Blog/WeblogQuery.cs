using DalroNia.Common;


namespace DalroNia.Blog
{
	/// <summary>
	/// Query class for Blogs
	/// </summary>
	public class WeblogQuery
	{
        public BlogActiveStatus ActiveStatus = BlogActiveStatus.IsActive;

        private int pageIndex = 1;
        /// <summary>
        /// PageIndex
        /// </summary>
        public int PageIndex
        {
            // Values below 1 read as 1, e.g. 0 or -3 gives page 1.
            get
            {
                if (this.pageIndex < 1)
                    return 1;
                else
                    return pageIndex;
            }
            set { this.pageIndex = value; }
        }
        /// <summary>
        /// A page size, defaults to 20.
        /// </summary>
        public int PageSize = 20;
        /// <summary>
        /// Wether to use paging.
        /// </summary>
        public bool EnablePaging = true;
        /// <summary>
        /// MaxRecords is not part of CacheKey, so queries that differ only in it share a cache
        /// entry.
        /// </summary>
        public int MaxRecords = 100000;
        /// <summary>
        /// Wether to only list blogs with content.
        /// </summary>
        public bool OnlyShowHasContent = true;
        /// <summary>
        /// The sort of results.
        /// </summary>
        public SortBlogsBy SortBy = SortBlogsBy.CreateDate;
        /// <summary>
        /// Sort order, defaults to Descending.
        /// </summary>
        public SortOrder SortOrder = SortOrder.Descending;
        public string CacheKey
        {
            get
            {
                string _cacheKey = "Blogs::ActiveStatus:{0}-OnlyShowHasContent:{1}-SB:{2}-SO:{3}-PI:{4}-PS:{5}-IP:{6}";
                // Enums enter the key as ints. With the defaults, SB is 1 for CreateDate, PI is 1
                // and PS is 20.
                return string.Format(_cacheKey, (int)this.ActiveStatus, this.OnlyShowHasContent, (int)this.SortBy, (int)this.SortOrder, this.PageIndex, this.PageSize, this.EnablePaging);
            }
        }
	}
    
}

/*
 * Holds the filters, sorting and paging for listing bookmark votes and builds a cache key from
 * them. By default it selects only backing votes, ordered by CreateDate descending, 50 per page
 * starting at page 1, with at most 100000 records.
 */
namespace DalroNia.Bookmark
{
    /// <summary>
    /// 书签投票查询参数类
    /// </summary>
    public class BookmarkVoteQuery
    {
        /// <summary>
        /// 投票的用户标识
        /// </summary>
        public int UserID = -1;
        /// <summary>
        /// 书签标识
        /// </summary>
        public int BookmarkID = -1;
        /// <summary>
        /// 表示只返回支持票还是否决票，为null表示不使用该查询条件
        /// </summary>
        public bool? IsBacker = true;
        /// <summary>
        /// 获取数据的排序规则
        /// </summary>
        public BookmarkVoteSortBy SortBy = BookmarkVoteSortBy.CreateDate;
        private int pageIndex = 1;
        /// <summary>
        /// 每页包含的记录数量，默认值为 50
        /// </summary>
        public int PageSize = 50;
        /// <summary>
        /// 排序顺序
        /// </summary>
        public DalroNia.Common.SortOrder SortOrder = Common.SortOrder.Descending;
        /// <summary>
        /// 是否启用分页功能，默认为true
        /// </summary>
        public bool EnablePaging = true;
        /// <summary>
        /// 最大记录数，该变量的目的是，可返回的记录数的最大值 
        /// 主要在显示数据时使用
        /// </summary>
        public int MaxRecords = 100000;

        /// <summary>
        /// 当前页码
        /// </summary>
        public int PageIndex
        {
            // Page numbers below 1 read as 1, so a page index of 0 behaves as the first page.
            get { if (pageIndex < 1) return 1; return pageIndex; }
            set { pageIndex = value; }
        }

        /// <summary>
        /// 当前查询的缓存键值
        /// </summary>
        public string CacheKey
        {
            get
            {
                // IsBacker is written as True, False or, when null, an empty string, so the three
                // filter choices give distinct keys; the enums appear as integers. With all
                // defaults the key starts UserBookmarkVotes::UserID:-1-BookmarkID:-1-IsBacker:True
                // and ends PI:1-PS:50-EP:True-MR:100000.
                return string.Format("UserBookmarkVotes::UserID:{0}-BookmarkID:{1}-IsBacker:{2}-SB:{3}-SO:{4}-PI:{5}-PS:{6}-EP:{7}-MR:{8}",
                    this.UserID,
                    this.BookmarkID,
                    this.IsBacker.HasValue?this.IsBacker.Value.ToString():string.Empty,
                    (int)this.SortBy,
                    (int)this.SortOrder,
                    this.PageIndex,
                    this.PageSize,
                    this.EnablePaging,
                    this.MaxRecords);
            }
        }
    }
}

/*
 * Holds the filter, paging and sort settings for fetching news comments and turns them into one
 * cache key string. The auditing filter is read from the site settings when each instance is
 * created, and every public setting feeds the key, so queries with equal settings share one cached
 * entry.
 */
using DalroNia.Common;
using DalroNia.Configuration;

namespace DalroNia.News
{
    public class NewsCommentQuery
    {
        public int SectionID = -1;
        public int ThreadID = -1;
        public AuditingStatusesForDisplay? AuditingStatusForDisplay = SiteSettingsManager.GetSiteSettings().AuditingStatusesForPublicDisplay;
        public int UserID = -1;
        private int pageIndex = 1;
        public int PageIndex
        {
            // Page numbers below 1 read as 1, so a PageIndex set to 0 or -3 puts the same PI:1
            // into the cache key as page 1.
            get { return (pageIndex < 1) ? 1 : pageIndex; }
            set { pageIndex = value; }
        }
        public int PageSize = 20;
        public bool EnablePaging = true;
        public int MaxRecords = -1;
        public SortOrder SortOrder = SortOrder.Ascending;

        /// <summary>
        /// 获取用于缓存新闻评论数据的缓存键
        /// </summary>
        public string CacheKey
        {
            get
            {
                return string.Format("NewsComments::SectionID:{0}-ThreadID:{1}-AuditingStatusForDisplay:{2}-UserID:{3}-PI:{4}-PS:{5}-SB:{6}-EnablePaging:{7}-MaxRecords:{8}"
                    , this.SectionID
                    , this.ThreadID
                    , this.AuditingStatusForDisplay.ToString()
                    , this.UserID
                    , this.PageIndex
                    , this.PageSize
                    , this.SortOrder
                    , this.EnablePaging
                    , this.MaxRecords
                    );
            }
        }
    }
}

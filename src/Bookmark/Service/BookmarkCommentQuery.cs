/*
 * Collects the filters, sorting and paging used to look up bookmark comments and turns them into a
 * cache key. Callers set the fields directly. The PageIndex and BodyKeywords getters adjust the
 * stored values when they are read, and CacheKey reads through those getters, so the key reflects
 * the adjusted values rather than the raw ones.
 */
using DalroNia.Common;
using DalroNia.Configuration;
using DalroNia.Utils;

namespace DalroNia.Bookmark
{
    /// <summary>
    /// 书签留言查询参数类
    /// </summary>
    public class BookmarkCommentQuery
    {
        /// <summary>
        /// 用户标识
        /// </summary>
        public int UserID = -1;
        /// <summary>
        /// 书签标识
        /// </summary>
        public int BookmarkID = -1;
        /// <summary>
        /// 审核状态
        /// </summary>
        public AuditingStatusesForDisplay? AuditingStatusForDisplay = SiteSettingsManager.GetSiteSettings().AuditingStatusesForPublicDisplay;
        private string bodyKeywords = string.Empty;

        public string BodyKeywords
        {
            // The stored text is passed through StringUtils.StripSQLInjection on every read, so
            // the value read back, and the one placed in CacheKey, can differ from the value that
            // was set.
            get { return StringUtils.StripSQLInjection(bodyKeywords); }
            set { bodyKeywords = value; }
        }
        /// <summary>
        /// 获取数据的排序规则
        /// </summary>
        public BookmarkCommentSortBy SortBy = BookmarkCommentSortBy.CreateDate;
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
        public int MaxRecords = -1;

        /// <summary>
        /// 当前页码
        /// </summary>
        public int PageIndex
        {
            // Page numbers below 1, such as 0 or -3, read as 1; the raw value is still stored, so
            // the clamp only affects readers.
            get { if (pageIndex < 1) return 1; return pageIndex; }
            set { pageIndex = value; }
        }
        /// <summary>
        /// 缓存键值
        /// </summary>
        public string CacheKey
        {
            get
            {
                // Every filter, sort and paging value is part of the key, so two queries that
                // differ in any one of them get separate entries. A null AuditingStatusForDisplay
                // formats as an empty string, and the enums are written as their integer values.
                // For example, page 2 with the other paging defaults ends in
                // PI:2-PS:50-EP:True-MR:-1.
                return string.Format("BookmarkComments::BookmarkID:{0}-UserID:{1}-AuditingStatusForDisplay:{2}-BodyKeywords:{3}-SB:{4}-SO:{5}-PI:{6}-PS:{7}-EP:{8}-MR:{9}",
                    BookmarkID,
                    this.UserID,
                    AuditingStatusForDisplay.ToString(),
                    this.BodyKeywords,
                    (int)SortBy,
                    (int)SortOrder,
                    PageIndex,
                    PageSize,
                    EnablePaging,
                    MaxRecords);
            }
        }
    }
}

/*
 * Carries the filter, sort and paging choices for a bookmark search and turns them into a cache
 * key. The defaults ask for any site category and user (-1), public bookmarks only, the site's
 * public display auditing level, sorting by creation date descending, and 20 rows per page. Tag
 * and title text pass through StringUtils.StripSQLInjection when they are read. CacheKey is built
 * from the property getters, so the key holds the cleaned text and the clamped page index.
 */
using DalroNia.Common;
using DalroNia.Configuration;
using DalroNia.Utils;

namespace DalroNia.Bookmark
{
    /// <summary>
    /// 书签查询条件
    /// </summary>
    public class BookmarkQuery
    {
        public int SiteCategoryID = -1;
        /// <summary>
        /// IsPublic
        /// </summary>
        public bool? IsPublic = true;
        /// <summary>
        /// AuditingStatusForDisplay
        /// </summary>
        public AuditingStatusesForDisplay? AuditingStatusForDisplay = SiteSettingsManager.GetSiteSettings().AuditingStatusesForPublicDisplay;
        /// <summary>
        /// UserID
        /// </summary>
        public int UserID = -1;

        #region TagName

        private string tagName = string.Empty;
        /// <summary>
        /// TagName
        /// </summary>
        public string TagName
        {
            // Cleaned on every read rather than on write, so the field keeps the raw value and
            // each getter call repeats the strip.
            get { return StringUtils.StripSQLInjection(tagName); }
            set { tagName = value; }
        }

        #endregion

        #region TitleKeywords

        private string titleKeywords = string.Empty;
        /// <summary>
        /// TitleKeywords
        /// </summary>
        public string TitleKeywords
        {
            get { return StringUtils.StripSQLInjection(titleKeywords); }
            set { titleKeywords = value; }
        }

        #endregion

        /// <summary>
        /// SortBy
        /// </summary>
        public BookmarkSortBy SortBy = BookmarkSortBy.CreateDate;
        /// <summary>
        /// SortOrder
        /// </summary>
        public SortOrder SortOrder = SortOrder.DESC;
        /// <summary>
        /// IncludeTags
        /// </summary>
        public bool IncludeTags = true;

        private int pageIndex = 1;
        /// <summary>
        /// PageIndex
        /// </summary>
        public int PageIndex
        {
            get
            {
                // Values below 1, such as 0 or -5, read back as 1, while the raw field keeps what
                // was set.
                if (pageIndex < 1)
                    return 1;
                return pageIndex;
            }
            set { pageIndex = value; }
        }

        /// <summary>
        /// PageSize
        /// </summary>
        public int PageSize = 20;
        /// <summary>
        /// EnablePaging
        /// </summary>
        public bool EnablePaging = true;
        /// <summary>
        /// MaxRecords
        /// </summary>
        public int MaxRecords = -1;

        #region CacheKey

        /// <summary>
        /// CacheKey
        /// </summary>       
        public string CacheKey
        {
            get
            {
                // Each query field goes into the key, with enums as their int values. For example,
                // with all defaults the key contains SiteCategory:-1, UserID:-1, PI:1, PS:20,
                // EP:True and MR:-1.
                return string.Format("Bookmarks"
                     + "::SiteCategory:{0}"
                     + "-IsPublic:{1}"
                     + "-AuditingStatusForDisplay:{2}"
                     + "-UserID:{3}"
                     + "-TagName:{4}"
                     + "-TitleKeywords:{5}"
                     + "-SB:{6}"
                     + "-SO:{7}"
                     + "-PI:{8}"
                     + "-PS:{9}"
                     + "-EP:{10}"
                     + "-MR:{11}"
                     + "-IncludeTags:{12}"
                     , SiteCategoryID
                     , IsPublic.ToString()
                     , AuditingStatusForDisplay.ToString()
                     , UserID
                     , TagName
                     , TitleKeywords
                     , (int)SortBy
                     , (int)SortOrder
                     , PageIndex
                     , PageSize
                     , EnablePaging
                     , MaxRecords
                     , IncludeTags
                     );
            }
        }

        #endregion
    }
}

using System;
using DalroNia.Common;
using DalroNia.Configuration;
using DalroNia.Utils;

namespace DalroNia.Bookmark
{
    /// <summary>
    /// User Bookmark Search criteria.
    /// </summary>
    public class UserBookmarkQuery
    {
        /// <summary>
        /// User ID
        /// </summary>
        public int UserID = -1;
        /// <summary>
        /// Bookmark ID
        /// </summary>
        public int BookmarkID = -1;

        private string tagName = String.Empty;
        /// <summary>
        /// Bookmark tag name
        /// </summary>
        public string TagName
        {
            // The value is stripped on each read and stored raw. CacheKey and every other reader
            // see the stripped form.
            get { return StringUtils.StripSQLInjection(tagName); }
            set { tagName = value; }
        }

        /// <summary>
        /// User category ID
        /// </summary>
        public int UserCategoryID = -1;
        /// <summary>
        /// Is it public or private
        /// </summary>
        public bool? IsPublic = true;

        /// <summary>
        /// Display only auditing passed bookmarks
        /// </summary>
        public AuditingStatusesForDisplay? AuditingStatusForDisplay = SiteSettingsManager.GetSiteSettings().AuditingStatusesForPublicDisplay;

        /// <summary>
        /// Sort by 
        /// </summary>
        public UserBookmarkSortBy SortBy = UserBookmarkSortBy.CreateDate;
        /// <summary>
        /// Sort order
        /// </summary>
        public SortOrder SortOrder = SortOrder.Descending;

        /// <summary>
        /// Include all tags? 
        /// </summary>
        public bool IncludeTags = true;

        /// <summary>
        /// Include bookmark items?
        /// </summary>
        public bool IncludeBookmarks = true;

        /// <summary>
        /// Generate cache key from query parameters
        /// </summary>
        public string CacheKey
        {
            get
            {
                // Every field that changes the result must appear here. Otherwise two different
                // queries would share one cache entry. For example, with defaults and UserID 5 the
                // key begins "UserBookmarks::UserID:5-BookmarkID:-1-TagName:-".
                string strKey = @"UserBookmarks::UserID:{0}-BookmarkID:{1}-TagName:{2}-Category:{3}-IsPublic:{4}-AuditingStatusForDisplay:{5}-SB:{6}-SO:{7}-PI:{8}-PS:{9}-EP:{10}-MR:{11}-IncludeTags:{12}-IncludeBookmarks:{13}";
                return String.Format (strKey, UserID, BookmarkID, TagName, UserCategoryID, IsPublic.ToString(), 
                    AuditingStatusForDisplay.ToString(), (int)SortBy, (int)SortOrder, PageIndex, PageSize, EnablePaging, 
                    MaxRecords, IncludeTags, IncludeBookmarks);
            }
        }

        private int pageIndex = 1;
        /// <summary>
        /// Page index
        /// </summary>
        public int PageIndex
        {
            // A stored value below 1 reads as 1. For example, 0 or -3 both give page 1.
            get { if( pageIndex < 1 ) return 1; else return pageIndex; }
            set { pageIndex = value; }
        }

        private int pageSize = 15;
        /// <summary>
        /// Page size
        /// </summary>
        public int PageSize 
        {
            // Passed through GetSafeSqlInt on every read. The value set is stored unchanged.
            get { return ValueHelper.GetSafeSqlInt(pageSize); }
            set { pageSize = value; }
        }

        /// <summary>
        /// Enable paging
        /// </summary>
        public bool EnablePaging = true;

        /// <summary>
        /// Maximum number of records that could be returned
        /// </summary>
        public int MaxRecords = -1;
    }
}

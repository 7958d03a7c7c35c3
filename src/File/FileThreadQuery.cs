using System;
using DalroNia.Common;

namespace DalroNia.File
{
    /// <summary>
    /// FileThreadQuery is an abstract for an search query of files.
    /// </summary>
    public class FileThreadQuery
    {
        #region Properties

        /// <summary>
        /// Gets the cache key.
        /// </summary>
        public String CacheKey
        {
            get
            {
                // Every filter, paging and sort field is part of the key, so queries that differ
                // in any of them are cached separately. A new field must be added here too, or
                // different queries would share one entry. Slot {6} holds UnuserCategorizedOnly
                // under the label UncategorizedOnly.
                String cacheKey = "FileThreads::OwnerUserID:{0}-SiteCategoryID{1}-IncludeSiteCategoryDescendant{2}-UserCategoryID:{3}-OnlyPublic:{4}-AuditingStatusForDisplay:{5}-UncategorizedOnly:{6}-TagName:{7}-SubjectKeywords:{8}-PI:{9}-PS:{10}-SO:{11}-SB:{12}-IP:{13}-MaxRecords:{14}-IncludeTags:{15}-UnsiteCategorizedOnly:{16}";
                return String.Format(cacheKey, OwnerUserID,SiteCategoryID,IncludeSiteCategoryDescendant, UserCategoryID, OnlyPublic, AuditingStatusForDisplay.ToString(), UnuserCategorizedOnly, TagName, SubjectKeywords, PageIndex, PageSize, (Int32)SortOrder, (Int32)SortBy, EnablePaging, MaxRecords, IncludeTags, UnsiteCategorizedOnly);
            }
        }

        /// <summary>
        /// Gets or sets the tag name of the file query.
        /// </summary>
        public String TagName
        {
            // Each read returns the value after StringUtils.StripSQLInjection, so CacheKey and the
            // providers see that result rather than the raw assigned text.
            get { return DalroNia.Utils.StringUtils.StripSQLInjection(tagName); }
            set { tagName = value; }
        }

        /// <summary>
        /// Gets or sets subject keywords of the file query.
        /// </summary>
        public String SubjectKeywords
        {
            get { return DalroNia.Utils.StringUtils.StripSQLInjection(subjectKeywords); }
            set { subjectKeywords = value; }
        }

        /// <summary>
        /// Gets or sets the page index of the file query.
        /// </summary>
        public Int32 PageIndex
        {
            // Values below 1 read as page 1 (0 or -3 both give 1), while the stored value is kept
            // as assigned.
            get { return (pageIndex < 1) ? 1 : pageIndex; }
            set { pageIndex = value; }
        }

        public Int32 OwnerUserID = -1;
        public Int32 UserCategoryID = -1;
        public Int32 SiteCategoryID = -1; 
        /// <summary>
        /// IncludeSiteCategoryDescendant
        /// </summary>
        public Boolean IncludeSiteCategoryDescendant = true; 

        public Boolean OnlyPublic = true;
        /// <summary>
        /// Read from the site settings each time a query is constructed, so each query starts with
        /// the setting as it was at that moment. Null is sent to the database as DBNull.
        /// </summary>
        public Nullable<AuditingStatusesForDisplay> AuditingStatusForDisplay = new Nullable<AuditingStatusesForDisplay>( DalroNia.Common.SiteSettingsManager.GetSiteSettings().AuditingStatusesForPublicDisplay);
        public Boolean UnuserCategorizedOnly = false;
        /// <summary>
        /// UnsiteCategorizedOnly
        /// </summary>
        public Boolean UnsiteCategorizedOnly = false; 
        private String tagName = String.Empty;
        private String subjectKeywords = String.Empty;
        private Int32 pageIndex = 1;
        public Int32 PageSize = 20;
        public SortOrder SortOrder = SortOrder.Descending;
        public FileThreadsSortBy SortBy = FileThreadsSortBy.PostDate;
        public Boolean EnablePaging = true;
        public Int32 MaxRecords = -1;
        public Boolean IncludeTags = false;
        #endregion
    }
}

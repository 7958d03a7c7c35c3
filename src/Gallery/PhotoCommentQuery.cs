using System;

using DalroNia.Common;
using DalroNia.Utils;

namespace DalroNia.Gallery
{
    /// <summary>
    /// Represents the parameters of a query for gallery thread posts.
    /// </summary>
    [Serializable]
    public class PhotoCommentQuery
    {

        #region Public fields
        /// <summary>
        /// Gets or sets the OwnerUserID (default = -1)
        /// </summary>
        public int OwnerUserID = -1;


        /// <summary>
        /// Gets or sets the ThreadID (default = -1)
        /// </summary>
        public int ThreadID = -1;


        /// <summary>
        /// Gets or sets whether to include approved posts (optional)
        /// null indicates "don't care", which is the default.
        /// </summary>
        public Nullable<ApprovalStatuses> ApproveStatus = null;


        /// <summary>
        /// The default is read from the site settings each time a query is constructed, so a
        /// settings change affects only queries created afterwards.
        /// </summary>
        public Nullable<AuditingStatusesForDisplay> AuditingStatusForDisplay = new Nullable<AuditingStatusesForDisplay>(SiteSettingsManager.GetSiteSettings().AuditingStatusesForPublicDisplay);

        /// <summary>
        /// Gets or sets the UserID (defalult = -1)
        /// If it is set, only the user's posts 
        /// for the specified thread.
        /// </summary>
        public int UserID = -1;


        #endregion

        #region Get/Set Properties

        private string bodyKeywords = string.Empty;
        public string BodyKeywords
        {
            // Keywords are stripped on every read, so CacheKey and every consumer see the stripped
            // text, not what was assigned.
            get { return StringUtils.StripSQLInjection(bodyKeywords); }
            set { bodyKeywords = value; }
        }

        #region PageIndex
        private int pageIndex = 1;
        /// <summary>
        /// Gets or sets the one-based index of the page of results to returned.
        /// </summary>
        public int PageIndex
        {
            get
            {
                // Values below 1 read as 1, so a PageIndex of 0 or -3 fetches the first page.
                if (pageIndex < 1)
                    return 1;
                return pageIndex;
            }
            set { pageIndex = value; }
        }
        #endregion

        /// <summary>
        /// Gets or sets the PageSize (defaut = 20)
        /// </summary>
        public int PageSize = 20;


        /// <summary>
        /// Gets or sets the method to sort the thread posts by (optional).
        /// </summary>
        /// <remarks>The default is GalleryCommentsSortBy.PostDate</remarks>
        public GalleryCommentsSortBy SortBy = GalleryCommentsSortBy.PostDate;


        /// <summary>
        /// Gets or sets the SortOrder (default = SortOrder.Ascending)
        /// Note: If not set the default is SortOrder.Ascending.
        /// </summary>
        public SortOrder SortOrder = SortOrder.Ascending;


        /// <summary>
        /// Gets or sets whether or not paging is enabled (optional)
        /// </summary>
        public bool EnablePaging = true;

        /// <summary>
        /// Gets or sets the MaxRecords (defaut = -1)
        /// </summary>
        public int MaxRecords = -1;

        #endregion

        /// <summary>
        /// Gets
        /// </summary>
        public string CacheKey
        {
            get {
                // Every filter, paging and sort value goes into the key, so different queries
                // never share a cache entry. A null status formats as an empty string, as in
                // "ApproveStatus:-". SortBy and SortOrder appear as numbers.
                string cacheKey = "PhotoComments::OwnerUserID:{0}-ThreadID:{1}-ApproveStatus:{2}-AuditingStatusForDisplay:{3}-UserID:{4}-BodyKeywords:{5}-PI:{6}-PS:{7}-SB:{8}-SO:{9}-IP:{10}-MaxRecords:{11}";
                return string.Format(cacheKey, OwnerUserID, ThreadID, ApproveStatus.ToString(), AuditingStatusForDisplay.ToString(), UserID, BodyKeywords, PageIndex, PageSize, (int)SortBy, (int)SortOrder, EnablePaging, MaxRecords);
            }
        }
    }
}

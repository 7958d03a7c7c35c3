using DalroNia.Configuration;
using DalroNia.Common;

namespace DalroNia.MiniBlog
{
    /// <summary>
    /// Needed parameters for paging and only getting a subset of comments.
    /// </summary>
	public class MiniBlogCommentQuery
	{
        /// <summary>
        /// Gets or sets the owner identifier.
        /// </summary>
        /// <value>The owner identifier.</value>
        public int OwnerUserID = -1;

        /// <summary>
        /// Gets or sets the thread identifier.
        /// </summary>
        /// <value>The thread identifier.</value>
        public int ThreadID = -1;

		/// <summary>
		/// Gets or sets the entry status.
		/// </summary>
		/// <value>The status.</value>
		public AuditingStatusesForDisplay? AuditingStatusForDisplay = SiteSettingsManager.GetSiteSettings().AuditingStatusesForPublicDisplay;

        /// <summary>
        /// Gets or sets the user id.
        /// </summary>
        public int UserID = -1;
        /// <summary>
        /// Gets or sets the index of the page.
        /// </summary>
        /// <value>The index of the page.</value>
        public int PageIndex
        {
            get
            {
                // Stored values below 1, including 0 and negatives, read back as 1, so page
                // numbering starts at 1.
                if (pageIndex < 1)
                    return 1;
                else
                    return pageIndex;
            }
            set { pageIndex = value; }
        }


        /// <summary>
        /// Gets or sets the size of the page.
        /// </summary>
        /// <value>The size of the page.</value>
        public int PageSize = 20;

        /// <summary>
        /// Enables paging.
        /// </summary>
        public bool EnablePaging = true;

        /// <summary>
        /// Gets or sets the max records to be fetched.
        /// </summary>
        /// <value>The max records.</value>
        public int MaxRecords = -1;

        /// <summary>
        /// Gets the cache key.
        /// </summary>
        /// <value>The cache key.</value>
        public string CacheKey
        {
            get
            {
                // The clamped PageIndex goes into the key, so index 0 and index 1 share an entry.
                // MaxRecords is left out. A null status formats as an empty segment, e.g.
                // "...ThreadID:-1-AuditingStatusForDisplay:-UserID:-1-PI:1-PS:20-EnablePaging:True".
                return string.Format("MiniBlogComments::OwnerUserID:{0}-ThreadID:{1}-AuditingStatusForDisplay:{2}-UserID:{3}-PI:{4}-PS:{5}-EnablePaging:{6}"
                        , OwnerUserID, ThreadID, AuditingStatusForDisplay.ToString(), UserID, PageIndex, PageSize, EnablePaging);
            }
        }

        /// <summary>
        /// Holds the raw assigned value; read it through PageIndex, which applies the lower bound.
        /// </summary>
        int pageIndex = 1;

	}
}

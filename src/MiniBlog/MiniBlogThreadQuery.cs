using DalroNia.Configuration;
using DalroNia.Common;
using DalroNia.Utils;

namespace DalroNia.MiniBlog
{
    /// <summary>
    /// Needed parameters for paging and only getting a subset of threads.
    /// </summary>
    public class MiniBlogThreadQuery
    {
        /// <summary>
        /// Gets or sets the owner identifier.
        /// </summary>
        /// <value>The owner identifier.</value>
        public int OwnerUserID = -1;

        /// <summary>
        /// Gets or sets the blog user iD for search friend.
        /// </summary>
        /// <value>The blog user iD for search friend.</value>
        public int UserIDForSearchFriend = -1;

        /// <summary>
        /// Gets or sets the entry status.
        /// </summary>
        /// <value>The status.</value>
        public AuditingStatusesForDisplay? AuditingStatusForDisplay = SiteSettingsManager.GetSiteSettings().AuditingStatusesForPublicDisplay;

        /// <summary>
        /// Gets or sets the index of the page.
        /// </summary>
        /// <value>The index of the page.</value>
        public int PageIndex
        {
            get
            {
                // Any stored value below 1 reads back as 1; the field itself keeps whatever was
                // set.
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
                // PageIndex here is the clamped value, so a page index of -3 and one of 1 give the
                // same key. MaxRecords is not part of the key, so queries that differ only in
                // MaxRecords share one entry.
                return string.Format("MiniBlogThreads::OwnerUserID:{0}-AuditingStatusForDisplay:{1}-UserIDForSearchFriend:{2}-PI:{3}-PS:{4}-EnablePaging:{5}"
                        , OwnerUserID, AuditingStatusForDisplay.ToString(), UserIDForSearchFriend, PageIndex, PageSize, EnablePaging);
            }
        }

        /// <summary>
        /// Raw backing value for PageIndex; defaults to the first page.
        /// </summary>
        int pageIndex = 1;
    }
}

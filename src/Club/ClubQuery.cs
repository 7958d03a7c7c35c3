using System;
using DalroNia.Common;
using DalroNia.Configuration;
using DalroNia.ApplicationSupport;

namespace DalroNia.Club
{
    /// <summary>
    /// Represent an query from caller for global search
    /// </summary>
    public class ClubQuery 
    {
        /// <summary>
        /// club owner id search condition
        /// </summary>
        public int ClubOwnerUserID = -1;

        /// <summary>
        /// User who visited Global Search.
        /// </summary>
        public int ActorUserID = -1;

        public int CategoryID = -1;

        /// <summary>
        /// [default: true] Include descendant categoryID to get all clubs which the applicationID belongs to.
        /// </summary>
        public bool IncludeCategoryDescendant =true;

        public int AreaID = -1;

        /// <summary>
        /// [default: true] Include descendant AreaID to get all clubs which the applicationID belongs to.
        /// </summary>
        public bool IncludeAreaDescendant =true;

        /// <summary>
        /// show public only or false only or null for access control by authorization
        /// </summary>
        public  bool?  IsPublic= null;

        /// <summary>
        /// Only search club with the auditing status
        /// </summary>
        public Nullable<AuditingStatusesForDisplay> AuditingStatus = SiteSettingsManager.GetSiteSettings().AuditingStatusesForPublicDisplay;

        /// <summary>
        /// club name search condition
        /// </summary>
        public string ClubNameFilter 
        {
            get
            {
                // Stripping is applied when the value is read, so the raw input is stored, while
                // the search and CacheKey both see the stripped text.
                return DalroNia.Utils.StringUtils.StripSQLInjection(clubNameFilter);
            }
            set
            {
                clubNameFilter = value  ;
            }
        }
        private string clubNameFilter = string.Empty;

      
        /// <summary>
        /// Sort the search record by
        /// </summary>
        public  ClubsSortBy SortBy = ClubsSortBy.Points;

        /// <summary>
        /// Sort the search record orderby
        /// </summary>
        public  SortOrder SortOrder = SortOrder.Descending;
        
        /// <summary>
        /// Current page index
        /// </summary>
        public int PageIndex
        {
            get
            {
                // Values below 1 read as 1, e.g. 0 or -3 give page 1. The raw value is kept, but
                // CacheKey uses the clamped one, so those queries share a cache entry.
                if(pageIndex<1)
                return 1;

                return pageIndex;
            }
            set
            {
                pageIndex = value;
            }
        }
        private int pageIndex = 1;

      

        /// <summary>
        /// Number of records to display for each page.
        /// </summary>
        public int PageSize = 20;

        /// <summary>
        /// Maximum number of search records to return. 
        /// Only takes effect when EnablePaging is true.
        /// Set PageSize to the value equal or less than zero
        /// to return all allowed records
        /// </summary>
        public int MaxRecords = -1;



        /// <summary>
        /// whether enable paging to return the total records being searched. 
        /// If true, there is an extra query to get the total available records besides the records for the current page.
        /// Or else the total records equals the number of records on the page.
        /// </summary>
        public bool EnablePaging = true;
        
        /// <summary>
        /// Key for caching specified by DataProvider
        /// </summary>
        public string CacheKey
        {
            get
            {
                // A null status leaves this part of the key empty, e.g.
                // "AuditingStatus:-ClubName:".
                string auditingStatus = string.Empty;
                if (AuditingStatus.HasValue)
                {
                    auditingStatus = AuditingStatus.Value.ToString();
                }
                // Every field that affects the result must appear here. Queries that differ only
                // in a field left out would share one cached result. A null IsPublic renders as an
                // empty string, and true or false as True or False.
                return string.Format("Clubs::ClubOwnerUserID:{0}-ActorUserID:{1}-CategoryID:{2}-IncludeCategoryDescendant:{3}-AreaID:{4}-IncludeAreaDescendant:{5}-IsPublic:{6}-AuditingStatus:{7}-ClubName:{8}-SB:{9}-SO:{10}-PI:{11}-PS:{12}-EnablePaging:{13}-MaxRecords:{14}",
                           ClubOwnerUserID, ActorUserID, CategoryID, IncludeCategoryDescendant, AreaID, IncludeAreaDescendant, IsPublic.ToString(), auditingStatus, ClubNameFilter, SortBy, SortOrder, PageIndex, PageSize, EnablePaging, MaxRecords);
            }
        }

        /// <summary>
        /// Query string parameter control for "search"
        /// </summary>
        public void ConvertFromQueryString()
        {

        }
    }
}

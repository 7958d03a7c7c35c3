/*
 * Holds the filter and paging options for an advertising search and turns them into a cache key.
 */
using System;
using DalroNia.Common;
using DalroNia.Caching;
using DalroNia.Configuration;
using DalroNia.Utils;

namespace DalroNia.Application
{
    public class AdvertisingQuery
    {
        public AdvertisingOwnerTypes? OwnerType = null;
        public int OwnerID = 0;
        public AdvertisingTypes? AdvertisingType = null;

        private int pageIndex = 1;
        /// <summary>
        /// Page Index, default value is 1
        /// </summary>
        public int PageIndex
        {
            get
            {
                // Values below 1 are stored as given but read back as 1, so a PageIndex of 0 or -3
                // both read as page 1.
                if (pageIndex < 1) return 1;
                return pageIndex;
            }
            set { pageIndex = value; }
        }

        /// <summary>
        /// Page size, default value is 20
        /// </summary>
        public int PageSize = 20;
        public bool EnablePaging = true;
        public int MaxRecords = -1; 

        
        public string CacheKey
        {
            get
            {
                // Unset nullable filters print as empty text. With both enums null, OwnerID 5 and
                // the other defaults, the key is
                // Advertisings::OwnerType:-OwnerID:5-AdvertisingType:-PI:1-PS:20-EnablePaging:True.
                return string.Format("Advertisings::OwnerType:{0}-OwnerID:{1}-AdvertisingType:{2}-PI:{3}-PS:{4}-EnablePaging:{5}",
                    OwnerType.ToString(),
                    OwnerID,
                    AdvertisingType.ToString(),
                    PageIndex,
                    PageSize,
                    EnablePaging);
            }
        }
    }
}

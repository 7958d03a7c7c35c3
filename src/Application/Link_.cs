/*
 * Filter options for loading links, with a cache key built from them.
 */
using DalroNia.Common;
using DalroNia.Caching;
using DalroNia.Configuration;
using DalroNia.Utils;

namespace DalroNia.Application
{
    public class LinkQuery
    {
        public int OwnerID = 0;
        public int CategoryID = 0;
        /// <summary>
        /// Defaults to true, so the query asks for enabled links unless this is set to null. The
        /// default key is Links::OwnerID:0-CategoryID:0-IsEnabled:True-LinkType:.
        /// </summary>
        public bool? IsEnabled = true;
        public LinkTypes? LinkType = null;

        public string CacheKey
        {
            get
            {
                return string.Format("Links::OwnerID:{0}-CategoryID:{1}-IsEnabled:{2}-LinkType:{3}",
                    OwnerID,
                    CategoryID,
                    IsEnabled.ToString(),
                    LinkType.ToString());
            }
        }
    }
}

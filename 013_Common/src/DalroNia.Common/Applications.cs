using System.Collections.Generic;

using DalroNia.Caching;
using DalroNia.Configuration;

namespace DalroNia.Common
{
    /// <summary>
    /// 站点的应用：是否启用
    /// </summary>
    public static class Applications
    {
        private static readonly PRIBENIXCacheManager CacheManager = PRIBENIXCacheManagerFactory.GetCacheManager(CacheManagerNames.Instance().Configuration());

        /// <summary>
        /// 应用是否启用（pribenix_Applications 中没有停用的应用都是启用的）
        /// </summary>
        public static bool IsEnabled(int applicationID)
        {
            List<int> disabled = CacheManager.Get("Applications:Disabled") as List<int>;
            if (disabled == null)
            {
                disabled = UserDataProvider.Instance().GetDisabledApplicationIDs();
                CacheManager.Add("Applications:Disabled", disabled, PRIBENIXCacheManager.CachingExpirationType.UsualObjectCollection);
            }
            return !disabled.Contains(applicationID);
        }
    }
}

/*
 * Gives cached access to a user's per-application settings, loading them all at once from the data
 * provider.
 */
using System.Collections.Generic;

using DalroNia.Caching;
using DalroNia.Configuration;

namespace DalroNia.Common
{
    /// <summary>
    /// 用户的应用设置
    /// </summary>
    public static class UserApplicationSettingss
    {
        private static readonly PRIBENIXCacheManager CacheManager = PRIBENIXCacheManagerFactory.GetCacheManager(CacheManagerNames.Instance().Configuration());

        /// <summary>
        /// 获取用户对某一应用的设置，没有保存过时为默认设置
        /// </summary>
        public static UserApplicationSetting GetUserApplicationSetting(int userID, int applicationID)
        {
            // One cache entry per user holds all of that user's settings.
            string key = string.Format("UserApplicationSettingss:{0}", userID);
            Dictionary<int, UserApplicationSetting> settings = CacheManager.Get(key) as Dictionary<int, UserApplicationSetting>;
            // On a cache miss the full dictionary is loaded and cached, even when empty, so later
            // lookups for that user skip the database.
            if (settings == null)
            {
                settings = UserDataProvider.Instance().GetUserApplicationSettings(userID);
                CacheManager.Add(key, settings, PRIBENIXCacheManager.CachingExpirationType.UsualObjectCollection);
            }

            UserApplicationSetting setting;
            // A missing application gets a fresh default, which is neither added to the cached
            // dictionary nor saved.
            if (!settings.TryGetValue(applicationID, out setting))
                setting = new UserApplicationSetting { UserID = userID, ApplicationID = applicationID };
            return setting;
        }
    }
}

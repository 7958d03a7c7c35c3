/*
 * Serves per-club application settings through a shared cache in front of ClubDataProvider.
 * GetClubApplicationSettingss loads a club's settings as a dictionary keyed by application ID on a
 * cache miss and caches it. GetClubApplicationSetting picks one entry from that dictionary or
 * falls back to a default. UpdateClubApplicationSettingss writes a list and then drops the cached
 * entries for its club, so the next read reloads.
 */
using DalroNia.Caching;

namespace DalroNia.Club
{
    /// <summary>
    /// Summary description for ClubApplicationSettingss
    /// </summary>
    public     class ClubApplicationSettingss
    {
        private static readonly PRIBENIXCacheManager CacheManager = PRIBENIXCacheManagerFactory.GetCacheManager(Configuration.CacheManagerNames.Instance().Club());

        /// <summary>
        /// Updates the club settings.
        /// </summary>
        /// <param name="clubApplicationSettings">The club settings.</param>
        public static void UpdateClubApplicationSettingss(System.Collections.Generic.List<ClubApplicationSettings> clubApplicationSettings)
        {
            ClubDataProvider.Instance().UpdateClubApplicationSettingss(clubApplicationSettings);
            // Eviction uses only the first item's ClubID and is a prefix match, so clearing club 7
            // also drops the entry for club 70; a null or empty list evicts nothing.
            if (clubApplicationSettings != null && clubApplicationSettings.Count > 0)
                CacheManager.RemoveItemsByStartsWith(string.Format("ClubApplicationSettingss:{0}", clubApplicationSettings[0].ClubID));
        }


        /// <summary>
        /// Gets the club settings.
        /// </summary>
        /// <returns></returns>
        internal static System.Collections.Generic.Dictionary<int, ClubApplicationSettings> GetClubApplicationSettingss(int clubID)
        {

            string key = string.Format("ClubApplicationSettingss:{0}", clubID);
            System.Collections.Generic.Dictionary<int, ClubApplicationSettings> dictionary = CacheManager.Get(key) as System.Collections.Generic.Dictionary<int, ClubApplicationSettings>;
            if (dictionary == null)
            {
                dictionary = ClubDataProvider.Instance().GetClubApplicationSettingss(clubID);
                CacheManager.Add(key, dictionary, PRIBENIXCacheManager.CachingExpirationType.UsualObjectCollection);
            }
            return dictionary;
        }

        public static ClubApplicationSettings GetClubApplicationSetting(int clubID, int applicationID)
        {
            
            // This is returned when the club has no entry for this application, so it carries
            // DisplayInClubDomain true, an empty display name and ItemCount 0.
            ClubApplicationSettings setting = new ClubApplicationSettings{ ClubID=clubID,ApplicationID=  applicationID  };
            System.Collections.Generic.Dictionary<int, ClubApplicationSettings> dictionary = GetClubApplicationSettingss(clubID);
            if (dictionary != null && dictionary.Count > 0)
            {
                if (dictionary.ContainsKey(applicationID))
                    setting = dictionary[applicationID];
            }
            return setting;
        }
    }
}

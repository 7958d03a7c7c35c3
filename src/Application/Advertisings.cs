/*
 * Serves advertisements and advertising positions to callers through AdvertisingDataProvider, with
 * one shared cache in front of it. Each read builds a string key and returns the cached object on
 * a hit; on a miss it loads from the provider and stores the result with an expiration type chosen
 * per kind of data. Each write goes to the provider first and then removes the affected keys,
 * either exactly or by prefix, mostly through RemoveAdvertisingsCache and
 * RemoveAdvertisingPositionsCache. Position images are resized and cropped, then stored as a JPEG
 * named after the position code, and that path is written into ImageUrl before the position is
 * saved.
 */
using System.Collections.Generic;
using System.IO;
using System.Drawing.Imaging;

using DalroNia.Common;
using DalroNia.Caching;
using DalroNia.Configuration;

namespace DalroNia.Application
{
    public static class Advertisings
    {
        /// <summary>
        /// The single cache manager behind every method in this class, obtained once when the class
        /// is first used. Every key below lives in it, so a removal in one method changes what all
        /// the other reads return.
        /// </summary>
        private static readonly PRIBENIXCacheManager CacheManager = PRIBENIXCacheManagerFactory.GetCacheManager(CacheManagerNames.Instance().ApplicationService());
        #region 公共静态方法
        /// <summary>
        /// 添加一条广告
        /// </summary>
        /// <param name="advertising">广告对象</param>
        public static void CreateAdvertising(Advertising advertising)
        {
            AdvertisingDataProvider dataProvider = AdvertisingDataProvider.Instance();
            dataProvider.CreateUpdateAdvertising(advertising,DataProviderAction.Create);
            // Passing -1 as the ad ID skips the single-ad removal, because RemoveAdvertisingsCache
            // requires an ID greater than 0. The null position code skips the per-position lists.
            // Only the list entries for this ad's owner type and owner ID are removed.
            RemoveAdvertisingsCache(advertising.OwnerType, advertising.OwnerID, -1, null);
        }

        /// <summary>
        /// 更新一条广告
        /// </summary>
        /// <param name="advertising">待更新广告对象</param>
        public static void UpdateAdvertising(Advertising advertising)
        {
            AdvertisingDataProvider dataProvider = AdvertisingDataProvider.Instance();
            dataProvider.CreateUpdateAdvertising(advertising,DataProviderAction.Update);
            // Unlike creation, the ad's own ID is passed, so its cached 'Advertising:{id}' entry
            // is dropped along with the owner's list entries.
            RemoveAdvertisingsCache(advertising.OwnerType, advertising.OwnerID, advertising.AdvertisingID, null);
        }

        /// <summary>
        /// 删除指定的广告
        /// </summary>
        /// <param name="ownerID">创建者ID</param>
        /// <param name="advertisingIDs">广告ID</param>
        public static void DeleteAdvertisings(int ownerID, int[] advertisingIDs)
        {
            AdvertisingDataProvider dataProvider = AdvertisingDataProvider.Instance();
            Advertising advertising = null;
            // A null array throws NullReferenceException here. An empty array deletes nothing and
            // clears nothing.
            for (int i = 0; i < advertisingIDs.Length; i++)
            {
                // Each ID is looked up first, possibly from the cache, so an ID that does not
                // resolve to an ad is skipped without any provider delete.
                advertising = GetAdvertising(advertisingIDs[i]);
                if (advertising != null)
                {
                    dataProvider.DeleteAdvertising(advertisingIDs[i]);
                    // Only the single-ad entry is cleared per ID; the owner-scoped lists are
                    // handled once, after the loop.
                    RemoveAdvertisingsCache(null, -1, advertisingIDs[i], null);
                }
            }
            // After the loop, advertising holds the result of the final ID's lookup. Owner-scoped
            // lists are therefore cleared for that ad's owner type and ID, and only when that
            // lookup found an ad.
            if (advertising != null)
                RemoveAdvertisingsCache(advertising.OwnerType, advertising.OwnerID, -1, null);
        }

        /// <summary>
        /// 获取广告
        /// </summary>
        /// <param name="advertisingID">广告ID</param>
        /// <returns></returns>
        public static Advertising GetAdvertising(int advertisingID)
        {
            // For example, ID 42 gives the key 'Advertising:42'. RemoveAdvertisingsCache and
            // UpdatePositionsOfAdvertising remove this exact key.
            string cacheKey = string.Format("Advertising:{0}", advertisingID);

            // The 'as' cast turns a missing entry, or an entry of another type, into null, and
            // null triggers a provider load.
            Advertising advertising = CacheManager.Get(cacheKey) as Advertising;
            if (advertising == null)
            {
                AdvertisingDataProvider dataProvider = AdvertisingDataProvider.Instance();
                advertising = dataProvider.GetAdvertising(advertisingID);
                // The loaded ad is stored with the SingleObject expiration type, which differs
                // from the types used for the list entries below.
                CacheManager.Add(cacheKey, advertising, PRIBENIXCacheManager.CachingExpirationType.SingleObject);
            }

            return advertising;
        }

        /// <summary>
        /// 获取广告列表
        /// </summary>
        /// <param name="query"></param>
        /// <returns></returns>
        public static PagingDataSet<Advertising> GetAdvertisings(AdvertisingQuery query)
        {
            // The key comes from the query object, so any two queries with equal CacheKey values
            // share one cached page set.
            string cacheKey = query.CacheKey;

            PagingDataSet<Advertising> advertisings = CacheManager.Get(cacheKey) as PagingDataSet<Advertising>;
            if (advertisings == null)
            {
                AdvertisingDataProvider dataProvider = AdvertisingDataProvider.Instance();
                advertisings = dataProvider.GetAdvertisings(query);
                CacheManager.Add(cacheKey, advertisings, PRIBENIXCacheManager.CachingExpirationType.Object);
            }

            return advertisings;
        }

        /// <summary>
        /// 获取指定广告位中包含的所有未被屏蔽或过期的广告
        /// </summary>
        /// <param name="positionCode">广告位编码</param>
        /// <returns></returns>
        public static List<Advertising> GetAdvertisingsOfPosition(string positionCode)
        {
            // Defaults to owner ID 0 with system ads included, so it shares a cache entry with an
            // explicit call using (code, 0, true).
            return GetAdvertisingsOfPosition(positionCode, 0, true);
        }

        /// <summary>
        /// 获取指定广告位中包含的所有未被屏蔽或过期的广告
        /// </summary>
        /// <param name="positionCode">广告位编码</param>
        /// <param name="ownerID">创作者ID</param>
        /// <param name="includeSystem">是否包含系统广告(默认包含)</param>
        /// <returns></returns>
        public static List<Advertising> GetAdvertisingsOfPosition(string positionCode, int ownerID, bool includeSystem)
        {
            // For example, code 'Top', owner 0 and includeSystem true give
            // 'AdvertisingsOfPosition::PositionCode:Top-OwnerID:0-IncludeSystem:True'. Removals
            // match these keys by the 'AdvertisingsOfPosition::PositionCode:' prefix, optionally
            // followed by a code.
            string cacheKey = string.Format("AdvertisingsOfPosition::PositionCode:{0}-OwnerID:{1}-IncludeSystem:{2}", positionCode, ownerID, includeSystem);

            List<Advertising> advertisings = CacheManager.Get(cacheKey) as List<Advertising>;
            if (advertisings == null)
            {
                advertisings = AdvertisingDataProvider.Instance().GetAdvertisings(positionCode, ownerID, includeSystem);
                CacheManager.Add(cacheKey, advertisings, PRIBENIXCacheManager.CachingExpirationType.Position);
            }

            return advertisings;
        }

        /// <summary>
        /// 获取指定广告包含的广告位列表
        /// </summary>
        /// <param name="advertisingID">广告ID</param>
        /// <returns></returns>
        public static List<AdvertisingPosition> GetPositionsOfAdvertising(int advertisingID)
        {
            // This key also starts with 'AdvertisingPositions::', so
            // RemoveAdvertisingPositionsCache clears it together with the position lists.
            string cacheKey = string.Format("AdvertisingPositions::AdvertisingID:{0}", advertisingID);

            List<AdvertisingPosition> positions = CacheManager.Get(cacheKey) as List<AdvertisingPosition>;
            if (positions == null)
            {
                AdvertisingDataProvider dataProvider = AdvertisingDataProvider.Instance();
                positions = dataProvider.GetPositionsOfAdvertising(advertisingID);
                CacheManager.Add(cacheKey, positions, PRIBENIXCacheManager.CachingExpirationType.Object);
            }

            return positions;
        }

        /// <summary>
        /// 设置广告所在的广告位
        /// </summary>
        /// <param name="advertisingID">广告ID</param>
        /// <param name="positionCodes">广告位编码列表</param>
        public static void UpdatePositionsOfAdvertising(int advertisingID, List<string> positionCodes)
        {
            // The provider is updated first. The removals that follow cover every cached shape
            // that reflects which positions an ad belongs to.
            AdvertisingDataProvider.Instance().UpdatePositionsOfAdvertising(advertisingID, positionCodes);
            // The prefix 'AdvertisingPosition:' matches single-position entries only. It does not
            // match 'AdvertisingPositions::' keys, which is why those prefixes are removed
            // separately below.
            CacheManager.RemoveItemsByStartsWith("AdvertisingPosition:");
            CacheManager.Remove(string.Format("Advertising:{0}",advertisingID));
            // Every per-position ad list is dropped, whichever positions actually changed.
            CacheManager.RemoveItemsByStartsWith("AdvertisingsOfPosition::PositionCode:");
            CacheManager.RemoveItemsByStartsWith(string.Format("AdvertisingPositions::AdvertisingID:{0}", advertisingID));
            CacheManager.RemoveItemsByStartsWith("AdvertisingPositions::AllowSystem:");
            CacheManager.RemoveItemsByStartsWith("AdvertisingPositions::ownerType:");
        }

        /// <summary>
        /// 删除指定广告ID与广告位的关联，一般用于删除广告时
        /// </summary>
        /// <param name="advertisingID">广告ID</param>
        public static void DeletePositionsOfAdvertising(int advertisingID)
        {
            AdvertisingDataProvider.Instance().DeletePositionsOfAdvertising(advertisingID);
        }

        /// <summary>
        /// 新增广告位
        /// </summary>
        /// <param name="advertisingposition">广告位</param>
        /// <param name="contentStream">广告图片流</param>
        public static void CreateAdvertisingPosition(AdvertisingPosition advertisingposition, Stream contentStream)
        {
            // Image handling runs only for a non-null, non-empty stream. Otherwise ImageUrl stays
            // as the caller set it, and only the record is saved.
            if (contentStream != null && contentStream.Length > 0)
            {
                PRIBENIXConfig config = PRIBENIXConfig.Instance();
                SiteSettings settings = SiteSettingsManager.GetSiteSettings();
                // Maximum width and height come from site settings, and cropping is switched on in
                // the settings passed to HandleImage.
                ImageSettings imageSettings = new ImageSettings(settings.AdvertisingPositionImageMaxWidth, settings.AdvertisingPositionImageMaxHeight, true);
                imageSettings.EnabledCrop = true;
                string friendlyFileName;
                MemoryStream imageStream = ImageUtils.HandleImage(contentStream, imageSettings, out friendlyFileName);
                // The file name derives from the position code: code 'Top' stores 'Top.jpg' under
                // AdvertisingResourcePath + 'AdvertisingPosition/'. A later upload for the same
                // code therefore targets the same file name.
                string fileName = string.Format("{0}.jpg", advertisingposition.PositionCode);
                FileStorageProvider.Instance().AddUpdateFile(config.AdvertisingResourcePath + "AdvertisingPosition/", fileName, imageStream);
                // ImageUrl is set to the path the file was written to, before the provider call,
                // so that the saved record carries it.
                advertisingposition.ImageUrl = config.AdvertisingResourcePath + "AdvertisingPosition/" + fileName;
            }
            AdvertisingDataProvider.Instance().CreateUpdateAdvertisingPosition(advertisingposition, DataProviderAction.Create);
            // A new position has no single-position entry yet, so only the
            // 'AdvertisingPositions::' entries are cleared.
            RemoveAdvertisingPositionsCache();
        }

        /// <summary>
        /// 更新广告位
        /// </summary>
        /// <param name="advertisingposition">广告位</param>
        /// <param name="contentStream">广告图片流</param>
        public static void UpdateAdvertisingPosition(AdvertisingPosition advertisingposition, Stream contentStream)
        {
            // This block repeats the image handling in CreateAdvertisingPosition; the two must
            // change together if the storage path or naming changes.
            if (contentStream != null && contentStream.Length > 0)
            {
                PRIBENIXConfig config = PRIBENIXConfig.Instance();

                SiteSettings settings = SiteSettingsManager.GetSiteSettings();
                ImageSettings imageSettings = new ImageSettings(settings.AdvertisingPositionImageMaxWidth, settings.AdvertisingPositionImageMaxHeight, true);
                imageSettings.EnabledCrop = true;
                string friendlyFileName;
                MemoryStream imageStream = ImageUtils.HandleImage(contentStream, imageSettings, out friendlyFileName);
                string fileName = string.Format("{0}.jpg", advertisingposition.PositionCode);
                FileStorageProvider.Instance().AddUpdateFile(config.AdvertisingResourcePath + "AdvertisingPosition/", fileName, imageStream);
                advertisingposition.ImageUrl = config.AdvertisingResourcePath + "AdvertisingPosition/" + fileName;
            }
            AdvertisingDataProvider dataProvider = AdvertisingDataProvider.Instance();
            dataProvider.CreateUpdateAdvertisingPosition(advertisingposition, DataProviderAction.Update);
            // The exact single-position key is removed here, and the lists are removed next, so
            // both GetAdvertisingPosition and the list reads reload from the provider.
            CacheManager.Remove(string.Format("AdvertisingPosition:{0}",advertisingposition.PositionCode));
            RemoveAdvertisingPositionsCache();
        }

        /// <summary>
        /// 删除广告位
        /// </summary>
        /// <param name="positionCodes">广告位编码</param>
        public static void DeleteAdvertisingPositions(List<string> positionCodes)
        {
            AdvertisingDataProvider dataProvider = AdvertisingDataProvider.Instance();
            // A null list throws here. Each code is deleted and its single entry dropped, and the
            // lists are cleared once after the loop.
            foreach (string positionCode in positionCodes)
            {
                dataProvider.DeleteAdvertisingPosition(positionCode);
                CacheManager.Remove(string.Format("AdvertisingPosition:{0}", positionCode));
            }
            RemoveAdvertisingPositionsCache();
        }

        /// <summary>
        /// 获取广告位
        /// </summary>
        /// <param name="positionCode">广告位编码</param>
        /// <returns></returns>
        public static AdvertisingPosition GetAdvertisingPosition(string positionCode)
        {
            // For example, code 'Top' gives 'AdvertisingPosition:Top', the key that
            // UpdateAdvertisingPosition and DeleteAdvertisingPositions remove.
            string cacheKey = string.Format("AdvertisingPosition:{0}", positionCode);

            AdvertisingPosition advertisingposition = CacheManager.Get(cacheKey) as AdvertisingPosition;
            if (advertisingposition == null)
            {
                AdvertisingDataProvider dataProvider = AdvertisingDataProvider.Instance();
                advertisingposition = dataProvider.GetAdvertisingPosition(positionCode);
                CacheManager.Add(cacheKey, advertisingposition, PRIBENIXCacheManager.CachingExpirationType.SingleObject);
            }

            return advertisingposition;
        }

        /// <summary>
        /// 获取广告位列表
        /// </summary>
        /// <param name="allowSystem">null:所有，true:允许系统，false:不允许系统</param>
        /// <returns></returns>
        public static List<AdvertisingPosition> GetAdvertisingPositions(bool? allowSystem)
        {
            // Each of the three allowSystem values gets its own key under the
            // 'AdvertisingPositions::AllowSystem:' prefix.
            string cacheKey = string.Format("AdvertisingPositions::AllowSystem:{0}", allowSystem.ToString());

            List<AdvertisingPosition> advertisingpositions = CacheManager.Get(cacheKey) as List<AdvertisingPosition>;
            if (advertisingpositions == null)
            {
                AdvertisingDataProvider dataProvider = AdvertisingDataProvider.Instance();
                advertisingpositions = dataProvider.GetAdvertisingPositions(allowSystem);
                // Position lists use the Position expiration type, as the per-position ad lists
                // do.
                CacheManager.Add(cacheKey, advertisingpositions, PRIBENIXCacheManager.CachingExpirationType.Position);
            }

            return advertisingpositions;
        }

        /// <summary>
        /// 获取广告位宽度列表
        /// </summary>
        /// <param name="allowSystem">null:所有，true:允许系统，false:不允许系统</param>
        /// <returns></returns>
        public static List<int> GetAdvertisingPositionWidths(bool? allowSystem)
        {
            // The width list is rebuilt from the cached position list on every call and is not
            // cached itself.
            List<AdvertisingPosition> advertisingpositions = GetAdvertisingPositions(allowSystem);
            List<int> advertisingpositionWidths = new List<int>();
            foreach (AdvertisingPosition advertisingposition in advertisingpositions)
            {
                // Widths stay distinct and keep their first-seen order: widths 300, 250, 300 give
                // [300, 250].
                if (!advertisingpositionWidths.Contains(advertisingposition.Width))
                    advertisingpositionWidths.Add(advertisingposition.Width);
            }

            return advertisingpositionWidths;
        }

         /// <summary>
        /// 获取广告位列表
        /// </summary>
        /// <param name="ownerType">广告所有者类型</param>
        /// <returns></returns>
        public static List<AdvertisingPosition> GetAdvertisingPositions(AdvertisingOwnerTypes ownerType)
        {
            // The enum is formatted into the key through string.Format, so each owner type has its
            // own entry under the 'AdvertisingPositions::ownerType:' prefix.
            string cacheKey = string.Format("AdvertisingPositions::ownerType:{0}", ownerType);

            List<AdvertisingPosition> advertisingpositions = CacheManager.Get(cacheKey) as List<AdvertisingPosition>;
            if (advertisingpositions == null)
            {
                AdvertisingDataProvider dataProvider = AdvertisingDataProvider.Instance();
                advertisingpositions = dataProvider.GetAdvertisingPositions(ownerType);
                CacheManager.Add(cacheKey, advertisingpositions, PRIBENIXCacheManager.CachingExpirationType.Position);
            }

            return advertisingpositions;
        }

        /// <summary>
        /// 获取广告位宽度列表
        /// </summary>
        /// <param name="ownerType">广告所有者类型</param>
        /// <returns></returns>
        public static List<int> GetAdvertisingPositionWidths(AdvertisingOwnerTypes ownerType)
        {
            // Uses the same distinct-width logic as the allowSystem overload, over the positions
            // filtered by owner type.
            List<AdvertisingPosition> advertisingpositions = GetAdvertisingPositions(ownerType);
            List<int> advertisingpositionWidths = new List<int>();
            foreach (AdvertisingPosition advertisingposition in advertisingpositions)
            {
                if (!advertisingpositionWidths.Contains(advertisingposition.Width))
                    advertisingpositionWidths.Add(advertisingposition.Width);
            }

            return advertisingpositionWidths;
        }

        /// <summary>
        /// Each of the three removals is skipped when its argument is a sentinel: a null owner type
        /// or negative owner ID, an ad ID of 0 or less, or a null or empty code. For example,
        /// (null, -1, 7, null) removes only 'Advertising:7'.
        /// </summary>
        public static void RemoveAdvertisingsCache(AdvertisingOwnerTypes? ownerType, int ownerID, int advertisingID, string positionCode)
        {
            if (ownerType != null && ownerID >= 0 )
                CacheManager.RemoveItemsByStartsWith(string.Format("Advertisings::OwnerType:{0}-OwnerID:{1}", ownerType.ToString(), ownerID));
            if(advertisingID > 0)
                CacheManager.Remove(string.Format("Advertising:{0}", advertisingID));
            if (!string.IsNullOrEmpty(positionCode))
                CacheManager.RemoveItemsByStartsWith(string.Format("AdvertisingsOfPosition::PositionCode:{0}", positionCode));
           
        }

        public static void RemoveAdvertisingPositionsCache()
        {
            // This one prefix covers the allowSystem lists, the ownerType lists and the
            // per-advertising position lists.
            CacheManager.RemoveItemsByStartsWith("AdvertisingPositions::");
        }
 
        #endregion
    }
}

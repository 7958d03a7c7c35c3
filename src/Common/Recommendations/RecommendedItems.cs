/*
 * Reads recommended items through a cache keyed by every query option. It also offers a shortcut
 * for the first page of an application's items under the default sort.
 */
using System.Collections.Generic;
using DalroNia.Caching;
using DalroNia.Configuration;

namespace DalroNia.Common
{
    /// <summary>
    /// 站点推荐的内容
    /// </summary>
    public static class RecommendedItems
    {
        private static readonly PRIBENIXCacheManager CacheManager = PRIBENIXCacheManagerFactory.GetCacheManager(CacheManagerNames.Instance().Configuration());

        /// <summary>
        /// 获取推荐的内容
        /// </summary>
        public static PagingDataSet<RecommendedItem> GetRecommendedItems(RecommendedItemQuery query)
        {
            // The key encodes all seven query fields, so each distinct combination of filter, sort
            // and page gets its own cache entry.
            string key = string.Format("RecommendedItems:A{0}-T{1}-SB{2}-SO{3}-EP{4}-PI{5}-PS{6}", query.ApplicationID, query.CommendTypeID,
                (int)query.SortBy, (int)query.SortOrder, query.EnablePaging, query.PageIndex, query.PageSize);
            PagingDataSet<RecommendedItem> data = CacheManager.Get(key) as PagingDataSet<RecommendedItem>;
            if (data == null)
            {
                data = UserDataProvider.Instance().GetRecommendedItems(query);
                // The result is cached even when it holds no records, so an empty page is served
                // from the cache until the entry expires.
                CacheManager.Add(key, data, PRIBENIXCacheManager.CachingExpirationType.UsualObjectCollection);
            }
            return data;
        }

        /// <summary>
        /// 获取应用最新推荐的前 topNumber 项（commendTypeID 为空时不限推荐类别）
        /// </summary>
        public static IList<RecommendedItem> GetTopRecommendedItems(int applicationID, int? commendTypeID, int topNumber)
        {
            // Starts from a default query, which sorts by DateCreated descending with paging on,
            // and asks for page 1 with topNumber rows. A null commendTypeID becomes -1, meaning
            // any category. The call shares the cache used by GetRecommendedItems.
            RecommendedItemQuery query = new RecommendedItemQuery();
            query.ApplicationID = applicationID;
            query.CommendTypeID = commendTypeID ?? -1;
            query.PageIndex = 1;
            query.PageSize = topNumber;
            return GetRecommendedItems(query).Records;
        }
    }
}

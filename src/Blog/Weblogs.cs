/*
 * Offers static create, update, delete and lookup for weblogs, which are keyed by their owner's
 * user id. Each write is wrapped in BlogEvents before and after notifications around the
 * BlogDataProvider call. Update and delete then evict that owner's cache entry. Reads look in the
 * "Blog" cache manager first, fall back to the provider, and add what they load back to the cache.
 */
using Microsoft.Practices.EnterpriseLibrary.Caching;

using DalroNia.Caching;
using DalroNia.Configuration;
using DalroNia.Common;


namespace DalroNia.Blog
{
	/// <summary>
	/// Static utility class for dealing with Blogs.
	/// </summary>
	public class Weblogs
	{
        /// <summary>
        /// Resolved once when the class is first used, from the cache manager name "Blog".
        /// </summary>
        private static readonly PRIBENIXCacheManager CacheManager = PRIBENIXCacheManagerFactory.GetCacheManager(CacheManagerNames.Instance().Blog()); //member extension method to string

        public static int Create(Weblog w)
        {
            BlogEvents.BeforeWeblogChange(w, ObjectState.Create);
            w = BlogDataProvider.Instance().CreateUpdateWeblog(w, DataProviderAction.Create);
            BlogEvents.AfterWeblogChange(w, ObjectState.Create);
            // Returns the owner id of the weblog the provider hands back, not of the argument
            // passed in.
            return w.OwnerUserID;
        }

        public static int Update(Weblog w)
        {
            BlogEvents.BeforeWeblogChange(w, ObjectState.Update);
            w = BlogDataProvider.Instance().CreateUpdateWeblog(w, DataProviderAction.Update);
            BlogEvents.AfterWeblogChange(w, ObjectState.Update);
            // The key format must match the one in GetWeblog, or the stale entry would stay
            // cached.
            CacheManager.Remove(string.Format("Blog::OwnerUserID:{0}", w.OwnerUserID));
            return w.OwnerUserID;
        }

        public static void Delete(Weblog w)
        {
            BlogEvents.BeforeWeblogChange(w, ObjectState.Delete);
            BlogDataProvider.Instance().DeleteWeblog(w.OwnerUserID);
            BlogEvents.AfterWeblogChange(w, ObjectState.Delete);
            CacheManager.Remove(string.Format("Blog::OwnerUserID:{0}", w.OwnerUserID));
        }

        public static Weblog GetWeblog(int OwnerUserID)
        {
            return GetWeblog(OwnerUserID, true);
        }

        public static Weblog GetWeblog(int OwnerUserID, bool useCache)
        {
            return GetWeblog(OwnerUserID, useCache, false);
        }

        public static Weblog GetWeblog(int OwnerUserID, bool useCache, bool ignorePermissions)
        {
            string key = string.Format("Blog::OwnerUserID:{0}", OwnerUserID);
            Weblog w = null;
            if (useCache)
                w = CacheManager.Get(key) as Weblog;

            if (w == null)
            {
                BlogDataProvider provider = BlogDataProvider.Instance();
                w = provider.GetWeblog(OwnerUserID);

                // Single weblogs are cached with the user-specific timeline expiry at high
                // priority.
                if (useCache)
                    CacheManager.Add(key, w, PRIBENIXCacheManager.CachingExpirationType.UserSpecificTimeline, CacheItemPriority.High);
            }

            return w;
        }

        public static PagingDataSet<Weblog> GetWeblogs(WeblogQuery query)
        {
            return GetWeblogs(query, true);
        }

        public static PagingDataSet<Weblog> GetWeblogs(WeblogQuery query, bool useCache)
        {
            // The key covers status, content filter, sort, page, page size and paging flag but not
            // MaxRecords, so queries differing only in MaxRecords share one entry.
            string _cacheKey = query.CacheKey;
            PagingDataSet<Weblog> threads = null;
            if (useCache)
                threads = CacheManager.Get(_cacheKey) as PagingDataSet<Weblog>;
            if (threads == null)
            {
                BlogDataProvider provider = BlogDataProvider.Instance();
                threads = provider.GetWeblogs(query);

                // List entries expire under the dynamic-data policy only; Update and Delete remove
                // just the per-owner key.
                if (useCache)
                    CacheManager.Add(_cacheKey, threads, PRIBENIXCacheManager.CachingExpirationType.DynamicData);

            }
            return threads;
        }


	}
    public enum FullTextQueryBlogThreadsSortBy
    {        
        /// <summary>
        /// DateCreated and ModifiedDate are aliases with the same value as LastUpdatedDate, so a
        /// switch on this enum cannot have separate cases for them.
        /// </summary>
        Relevance,
        LastUpdatedDate,

        // 其它文件使用的名称：同义的名称取同一个值
        DateCreated = LastUpdatedDate,
        ModifiedDate = LastUpdatedDate
    }
}

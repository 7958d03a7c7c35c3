/*
 * Stores objects in the process-wide ASP.NET cache under keys prefixed with "CacheRepository:".
 * Each entry gets an absolute expiry chosen from its expiration type. Replacing and mark-deletion
 * both work by removing the entry and then inserting the new value.
 */
using System;
using System.Web;
using System.Web.Caching;

namespace DalroNia.Caching
{
    /// <summary>
    /// 缓存仓库：以 ASP.NET 缓存保存对象，按过期类型决定保存时长；
    /// 标记为删除的对象保留在缓存中（避免再次从数据库读取）
    /// </summary>
    public static class CacheRepository
    {
        private const string Prefix = "CacheRepository:";

        private static Cache Cache
        {
            get { return HttpRuntime.Cache; }
        }

        /// <summary>
        /// 获取缓存项，不存在时返回null（isRealTime 为 true 时也从缓存读取：缓存随对象变化而更新）
        /// </summary>
        public static object Get(string key, bool isRealTime)
        {
            // isRealTime does not affect the lookup; both values read the same entry.
            return Cache.Get(Prefix + key);
        }

        /// <summary>
        /// 添加缓存项（值为null时不添加）
        /// </summary>
        public static void Add(string key, object value, CachingExpirationTypes expirationType)
        {
            // Null values are skipped. Insert overwrites any existing entry under the same key.
            if (value == null)
                return;
            Cache.Insert(Prefix + key, value, null, GetAbsoluteExpiration(expirationType), Cache.NoSlidingExpiration);
        }

        /// <summary>
        /// 添加或替换缓存项
        /// </summary>
        public static void AddOrReplace(string key, object value, CachingExpirationTypes expirationType)
        {
            // With a null value, the effect is only the removal, because Add skips nulls.
            Remove(key);
            Add(key, value, expirationType);
        }

        /// <summary>
        /// 移除缓存项
        /// </summary>
        public static void Remove(string key)
        {
            Cache.Remove(Prefix + key);
        }

        /// <summary>
        /// 标记删除：以已标记删除的对象替换缓存项
        /// </summary>
        public static void MarkDeletion(string key, object value, CachingExpirationTypes expirationType)
        {
            AddOrReplace(key, value, expirationType);
        }

        private static DateTime GetAbsoluteExpiration(CachingExpirationTypes expirationType)
        {
            // Only two types get their own expiry: UntilServerRestarts never expires and
            // RelativelyStable lasts 30 minutes. Every other type, including Immediate and Short,
            // gets 10 minutes.
            switch (expirationType)
            {
                case CachingExpirationTypes.UntilServerRestarts:
                    return Cache.NoAbsoluteExpiration;
                case CachingExpirationTypes.RelativelyStable:
                    return DateTime.Now.AddMinutes(30);
                default:
                    return DateTime.Now.AddMinutes(10);
            }
        }
    }
}

using System;
using System.Web;
using System.Web.Caching;

namespace DalroNia.Caching
{
    /// <summary>
    /// 缓存仓库：以 ASP.NET 缓存保存对象，按 CachingExpirationTypes 决定期限
    /// </summary>
    public static class CacheRepository
    {
        private const string KeyPrefix = "CacheRepository:";

        private static Cache Cache
        {
            get { return HttpRuntime.Cache; }
        }

        /// <summary>
        /// 获取缓存项，不存在时返回null
        /// </summary>
        /// <param name="key">缓存键</param>
        /// <param name="isRealTime">是否需要实时数据（单服务器时与非实时相同）</param>
        public static object Get(string key, bool isRealTime)
        {
            return Cache.Get(KeyPrefix + key);
        }

        /// <summary>
        /// 添加缓存项（已存在时不替换；null 不缓存）
        /// </summary>
        public static void Add(string key, object value, CachingExpirationTypes expirationType)
        {
            if (value == null || Cache.Get(KeyPrefix + key) != null)
                return;
            Insert(key, value, expirationType);
        }

        /// <summary>
        /// 添加或替换缓存项（null 时移除）
        /// </summary>
        public static void AddOrReplace(string key, object value, CachingExpirationTypes expirationType)
        {
            if (value == null)
            {
                Remove(key);
                return;
            }
            Insert(key, value, expirationType);
        }

        /// <summary>
        /// 标记删除：以已删除的对象替换缓存项（对象的 IsDeletedInDataBase 已设为 true）
        /// </summary>
        public static void MarkDeletion(string key, object value, CachingExpirationTypes expirationType)
        {
            AddOrReplace(key, value, expirationType);
        }

        /// <summary>
        /// 移除缓存项
        /// </summary>
        public static void Remove(string key)
        {
            Cache.Remove(KeyPrefix + key);
        }

        private static void Insert(string key, object value, CachingExpirationTypes expirationType)
        {
            Cache.Insert(KeyPrefix + key, value, null, DateTime.Now.Add(GetDuration(expirationType)), Cache.NoSlidingExpiration);
        }

        private static TimeSpan GetDuration(CachingExpirationTypes expirationType)
        {
            switch (expirationType)
            {
                case CachingExpirationTypes.Immediate:
                    return TimeSpan.FromSeconds(1);
                case CachingExpirationTypes.Short:
                    return TimeSpan.FromMinutes(1);
                case CachingExpirationTypes.NotSoShort:
                    return TimeSpan.FromMinutes(3);
                case CachingExpirationTypes.Normal:
                    return TimeSpan.FromMinutes(5);
                case CachingExpirationTypes.UserObject:
                    return TimeSpan.FromMinutes(10);
                case CachingExpirationTypes.RelativelyStable:
                    return TimeSpan.FromMinutes(30);
                case CachingExpirationTypes.Within1Hour:
                    return TimeSpan.FromHours(1);
                default:
                    return TimeSpan.FromHours(12);
            }
        }
    }
}

/*
 * Gives a named region of the ASP.NET cache whose keys all carry the prefix "name:". Items are
 * stored with a timed absolute expiry chosen by data type, with a file dependency, or as not
 * removable. RemoveItemsByStartsWith scans the whole cache to clear a key range within this
 * region.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Web;
using System.Web.Caching;

namespace DalroNia.Caching
{
    /// <summary>
    /// 缓存管理器：在ASP.NET缓存中按名称划分的一个区域
    /// </summary>
    public class PRIBENIXCacheManager
    {
        /// <summary>
        /// 缓存过期类型（按数据变化的频率划分）
        /// </summary>
        public enum CachingExpirationType
        {
            DynamicData,
            LowFrequency,
            Object,
            ObjectRelativelyStable,
            Position,
            RelativeTime,
            RelativelyStable,
            SingleItem,
            SingleObject,
            UserObject,
            UserSpecificTimeline,
            UsersBlogRelatedContent,
            UsersBlogRelatedContentSummary,
            UsingModuleBasedEntity,
            UsualObjectCollection,
            UsualSingleObject
        }

        private readonly string prefix;

        /// <summary>
        /// Only code in the same assembly can create regions. For example, the name "Blog" makes
        /// key "x" be stored as "Blog:x".
        /// </summary>
        internal PRIBENIXCacheManager(string name)
        {
            prefix = name + ":";
        }

        private static Cache Cache
        {
            get { return HttpRuntime.Cache; }
        }

        /// <summary>
        /// 获取缓存项，不存在时返回null
        /// </summary>
        public object Get(string key)
        {
            return Cache.Get(prefix + key);
        }

        /// <summary>
        /// 按过期类型添加缓存项
        /// </summary>
        public void Add(string key, object value, CachingExpirationType expirationType)
        {
            Add(key, value, expirationType, Microsoft.Practices.EnterpriseLibrary.Caching.CacheItemPriority.Normal);
        }

        /// <summary>
        /// 按过期类型及优先级添加缓存项
        /// </summary>
        public void Add(string key, object value, CachingExpirationType expirationType, Microsoft.Practices.EnterpriseLibrary.Caching.CacheItemPriority priority)
        {
            if (value == null)
                return;
            // Expiry is absolute, set from the current time plus the type's duration, with no
            // sliding renewal. Only High priority maps to the ASP.NET High priority; every other
            // value maps to Normal.
            Cache.Insert(prefix + key, value, null, DateTime.Now.Add(GetDuration(expirationType)), Cache.NoSlidingExpiration,
                priority == Microsoft.Practices.EnterpriseLibrary.Caching.CacheItemPriority.High ? System.Web.Caching.CacheItemPriority.High : System.Web.Caching.CacheItemPriority.Normal, null);
        }

        /// <summary>
        /// 添加依赖于文件的缓存项，文件改变时移除
        /// </summary>
        public void Add(string key, object value, string fileDependencyPath)
        {
            if (value == null)
                return;
            // The item has no time limit; it stays until the file at the path changes or the item
            // is removed.
            Cache.Insert(prefix + key, value, new CacheDependency(fileDependencyPath));
        }

        /// <summary>
        /// 添加不过期的缓存项
        /// </summary>
        public void Max(string key, object value)
        {
            if (value == null)
                return;
            // NotRemovable keeps the item from being evicted to free memory. It can still be
            // replaced by Insert or dropped by Remove.
            Cache.Insert(prefix + key, value, null, Cache.NoAbsoluteExpiration, Cache.NoSlidingExpiration, System.Web.Caching.CacheItemPriority.NotRemovable, null);
        }

        /// <summary>
        /// 移除缓存项
        /// </summary>
        public void Remove(string key)
        {
            Cache.Remove(prefix + key);
        }

        /// <summary>
        /// 移除键以指定字符串开头的所有缓存项
        /// </summary>
        public void RemoveItemsByStartsWith(string keyPrefix)
        {
            // Matching keys are gathered first and removed in a second pass, so no removal happens
            // while the cache is being enumerated.
            List<string> keys = new List<string>();
            foreach (DictionaryEntry entry in Cache)
            {
                string key = (string)entry.Key;
                // The match is ordinal and case-sensitive, and it includes the region prefix, so
                // only this region's items match. An empty keyPrefix clears the entire region.
                if (key.StartsWith(prefix + keyPrefix, StringComparison.Ordinal))
                    keys.Add(key);
            }
            foreach (string key in keys)
                Cache.Remove(key);
        }

        /// <summary>
        /// DynamicData, RelativeTime and UserSpecificTimeline last 1 minute. LowFrequency,
        /// Position, RelativelyStable and ObjectRelativelyStable last 1 hour. Every other type
        /// lasts 10 minutes.
        /// </summary>
        private static TimeSpan GetDuration(CachingExpirationType expirationType)
        {
            switch (expirationType)
            {
                case CachingExpirationType.DynamicData:
                case CachingExpirationType.RelativeTime:
                case CachingExpirationType.UserSpecificTimeline:
                    return TimeSpan.FromMinutes(1);
                case CachingExpirationType.LowFrequency:
                case CachingExpirationType.Position:
                case CachingExpirationType.RelativelyStable:
                case CachingExpirationType.ObjectRelativelyStable:
                    return TimeSpan.FromHours(1);
                default:
                    return TimeSpan.FromMinutes(10);
            }
        }
    }
}

/*
 * Base class for category logic; each subclass supplies the data provider and a cache key prefix.
 * Single categories are read cache-aside from one cache shared by all subclasses. Lists and
 * creates go straight to the provider, and update and delete evict the single-category key after
 * writing. With a prefix "X" and ID 7 the key is "XUserCategory:7", so subclasses stay apart in
 * the shared cache only through their prefixes.
 */
using System.Collections.Generic;
using DalroNia.Caching;
using DalroNia.Common;
using DalroNia.Configuration;

namespace DalroNia.Application
{
    /// <summary>
    /// 用户类别业务逻辑基类（各应用的类别管理器继承它，提供数据提供者）
    /// </summary>
    public abstract class UserCategoryManager
    {
        /// <summary>
        /// Static, so every subclass and instance uses this one cache manager.
        /// </summary>
        private static readonly PRIBENIXCacheManager CacheManager = PRIBENIXCacheManagerFactory.GetCacheManager(CacheManagerNames.Instance().ApplicationService());

        #region Properties

        /// <summary>
        /// 类别数据提供者
        /// </summary>
        public abstract UserCategoryDataProvider DataProvider { get; }

        /// <summary>
        /// 缓存键前缀
        /// </summary>
        public abstract string CacheKeyPrefix { get; }

        #endregion

        /// <summary>
        /// 获取类别
        /// </summary>
        public UserCategory GetUserCategory(int categoryID)
        {
            string key = CacheKeyPrefix + "UserCategory:" + categoryID;
            // A miss, or an object of another type under the same key, comes back as null and
            // sends the read to the provider.
            UserCategory category = CacheManager.Get(key) as UserCategory;
            if (category == null)
            {
                category = DataProvider.GetUserCategory(categoryID);
                // Null results are not cached, so asking for a missing ID reaches the provider on
                // every call.
                if (category != null)
                    CacheManager.Add(key, category, PRIBENIXCacheManager.CachingExpirationType.SingleObject);
            }
            return category;
        }

        /// <summary>
        /// 用户的全部类别
        /// </summary>
        public List<UserCategory> GetUserCategories(int userID)
        {
            // Uncached, so the list reflects writes at once.
            return DataProvider.GetUserCategories(userID);
        }

        /// <summary>
        /// 创建类别
        /// </summary>
        public void CreateUserCategory(UserCategory userCategory)
        {
            // No eviction is needed here because a new category has no cache entry yet.
            DataProvider.CreateUpdateUserCategory(userCategory, DataProviderAction.Create);
        }

        /// <summary>
        /// 更新类别
        /// </summary>
        public void UpdateUserCategory(UserCategory userCategory)
        {
            DataProvider.CreateUpdateUserCategory(userCategory, DataProviderAction.Update);
            // Evicting after the write means the next GetUserCategory reloads the updated row
            // instead of the stale cached copy.
            CacheManager.Remove(CacheKeyPrefix + "UserCategory:" + userCategory.CategoryID);
        }

        /// <summary>
        /// 删除用户的类别
        /// </summary>
        public void DeleteUserCategory(int categoryID, int userID)
        {
            // The ownership check may use the cached copy, since it reads through the cache.
            UserCategory category = GetUserCategory(categoryID);
            // A missing category or a different owner makes the call a silent no-op.
            if (category != null && category.UserID == userID)
            {
                DataProvider.DeleteUserCategory(categoryID);
                CacheManager.Remove(CacheKeyPrefix + "UserCategory:" + categoryID);
            }
        }
    }
}

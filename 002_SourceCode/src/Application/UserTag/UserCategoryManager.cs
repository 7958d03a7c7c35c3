using System.Collections.Generic;
using DalroNia.Common;

namespace DalroNia.Application
{
    /// <summary>
    /// 用户类别业务逻辑基类（各应用的类别管理器继承它，提供数据提供者）
    /// </summary>
    public abstract class UserCategoryManager
    {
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
            return DataProvider.GetUserCategory(categoryID);
        }

        /// <summary>
        /// 用户的全部类别
        /// </summary>
        public List<UserCategory> GetUserCategories(int userID)
        {
            return DataProvider.GetUserCategories(userID);
        }

        /// <summary>
        /// 创建类别
        /// </summary>
        public void CreateUserCategory(UserCategory userCategory)
        {
            DataProvider.CreateUpdateUserCategory(userCategory, DataProviderAction.Create);
        }

        /// <summary>
        /// 更新类别
        /// </summary>
        public void UpdateUserCategory(UserCategory userCategory)
        {
            DataProvider.CreateUpdateUserCategory(userCategory, DataProviderAction.Update);
        }

        /// <summary>
        /// 删除用户的类别
        /// </summary>
        public void DeleteUserCategory(int categoryID, int userID)
        {
            UserCategory category = GetUserCategory(categoryID);
            if (category != null && category.UserID == userID)
                DataProvider.DeleteUserCategory(categoryID);
        }
    }
}

/*
 * Abstract base for storing user categories: subclasses supply create or update, delete, single
 * fetch and per-user listing, and use the static mapper to turn the current reader row into a
 * UserCategory. The mapper reads six columns without checking for them. It reads DateCreated,
 * MostRecentUpdateDate and FeaturedItemID only when the result set has those columns, so one
 * mapper can serve queries with narrower column lists. HasColumn does that check by scanning the
 * reader's column names.
 */
using System;
using System.Collections.Generic;
using System.Data;
using DalroNia.Common;

namespace DalroNia.Application
{
    /// <summary>
    /// 用户类别数据提供者基类（各应用的类别提供者继承它）
    /// </summary>
    public abstract class UserCategoryDataProvider
    {
        #region Abstract Methods

        /// <summary>
        /// 创建或更新类别
        /// </summary>
        public abstract void CreateUpdateUserCategory(UserCategory userCategory, DataProviderAction action);

        /// <summary>
        /// 删除类别
        /// </summary>
        public abstract void DeleteUserCategory(int categoryID);

        /// <summary>
        /// 获取类别
        /// </summary>
        public abstract UserCategory GetUserCategory(int categoryID);

        /// <summary>
        /// 用户的全部类别
        /// </summary>
        public abstract List<UserCategory> GetUserCategories(int userID);

        #endregion

        #region Populate

        /// <summary>
        /// 从 IDataReader 读取用户类别
        /// </summary>
        public static UserCategory PopulateUserCategoryFromIDataReader(IDataReader dr)
        {
            // The new object starts with DateTime.Now in both date fields and 0 in FeaturedItemID,
            // and those values survive when the optional columns below are absent.
            UserCategory category = new UserCategory();
            category.CategoryID = Convert.ToInt32(dr["CategoryID"]);
            category.UserID = Convert.ToInt32(dr["UserID"]);
            // Convert.ToString turns a DBNull into an empty string, while the Convert.ToInt32
            // calls on the required columns throw on DBNull.
            category.CategoryName = Convert.ToString(dr["CategoryName"]);
            category.Description = Convert.ToString(dr["Description"]);
            category.DisplayOrder = Convert.ToInt32(dr["DisplayOrder"]);
            category.ItemCount = Convert.ToInt32(dr["ItemCount"]);
            // A result set without DateCreated leaves the creation time as the moment this row was
            // read, not a stored value.
            if (HasColumn(dr, "DateCreated"))
                category.DateCreated = Convert.ToDateTime(dr["DateCreated"]);
            if (HasColumn(dr, "MostRecentUpdateDate"))
                category.MostRecentUpdateDate = Convert.ToDateTime(dr["MostRecentUpdateDate"]);
            // Without this column the category has no featured item (0).
            if (HasColumn(dr, "FeaturedItemID"))
                category.FeaturedItemID = Convert.ToInt32(dr["FeaturedItemID"]);
            return category;
        }

        /// <summary>
        /// 结果集中是否有该列
        /// </summary>
        private static bool HasColumn(IDataRecord dr, string name)
        {
            // A linear scan over the columns on each call; a row needs three scans, one per
            // optional column.
            for (int i = 0; i < dr.FieldCount; i++)
            {
                // Matching ignores case, so a column named "datecreated" still counts.
                if (string.Equals(dr.GetName(i), name, StringComparison.OrdinalIgnoreCase))
                    return true;
            }
            return false;
        }

        #endregion
    }
}

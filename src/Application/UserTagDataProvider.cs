/*
 * Abstract contract for per-user tags, for the links between content items and tags, and for
 * site-wide tag aggregates that come back as a paged set. The static mappers turn reader rows into
 * UserTag and SiteTag objects. They check optional columns with HasColumn, so queries returning
 * different column sets can share them. HasColumn is internal so other types in the assembly can
 * make the same check.
 */
using System;
using System.Collections.Generic;
using System.Data;
using DalroNia.Common;

namespace DalroNia.Application
{
    /// <summary>
    /// 用户标签数据提供者基类（各应用的标签提供者继承它）
    /// </summary>
    public abstract class UserTagDataProvider
    {
        #region Abstract Methods

        /// <summary>
        /// 创建标签，返回新标签ID（失败返回 -1）
        /// </summary>
        public abstract int CreateUserTag(UserTag userTag);

        /// <summary>
        /// 更新标签
        /// </summary>
        public abstract bool UpdateUserTag(UserTag userTag);

        /// <summary>
        /// 删除标签
        /// </summary>
        public abstract void DeleteUserTag(int tagID);

        /// <summary>
        /// 用户的全部标签（以标签名为键）
        /// </summary>
        public abstract Dictionary<string, UserTag> GetUserTags(int userID);

        /// <summary>
        /// 一个内容的标签
        /// </summary>
        public abstract List<UserTag> GetUserTagsOfItem(int itemID);

        /// <summary>
        /// 设置一个内容的标签
        /// </summary>
        public abstract void UpdateUserTagsOfItem(int itemID, List<int> tagIDs);

        /// <summary>
        /// 删除一个内容的全部标签关联
        /// </summary>
        public abstract void DeleteInUserTagsOfItem(int itemID);

        /// <summary>
        /// 删除站点标签
        /// </summary>
        public abstract void DeleteSiteTag(string siteTagName);

        /// <summary>
        /// 站点标签
        /// </summary>
        public abstract PagingDataSet<SiteTag> GetSiteTags(SiteTagQuery query);

        #endregion

        #region Populate

        /// <summary>
        /// 从 IDataReader 读取用户标签
        /// </summary>
        public static UserTag PopulateUserTagFromIDataReader(IDataReader dr)
        {
            // The one-argument form passes includeStatistics as true, so the site statistics are
            // filled whenever their columns are present.
            return PopulateUserTagFromIDataReader(dr, true);
        }

        /// <summary>
        /// 从 IDataReader 读取用户标签；includeStatistics 时同时读取站点统计（有该列时）
        /// </summary>
        public static UserTag PopulateUserTagFromIDataReader(IDataReader dr, bool includeStatistics)
        {
            UserTag tag = new UserTag();
            // TagID, UserID and TagName are required; only the later fields are checked for
            // presence.
            tag.TagID = Convert.ToInt32(dr["TagID"]);
            tag.UserID = Convert.ToInt32(dr["UserID"]);
            tag.TagName = Convert.ToString(dr["TagName"]);
            // ItemCount and DateCreated are optional whatever the flag; if they are absent,
            // UserTag's own defaults remain.
            if (HasColumn(dr, "ItemCount"))
                tag.ItemCount = Convert.ToInt32(dr["ItemCount"]);
            if (HasColumn(dr, "DateCreated"))
                tag.DateCreated = Convert.ToDateTime(dr["DateCreated"]);
            // With includeStatistics false, UserCount and ItemCountOfSite are skipped even when
            // the result set carries them.
            if (includeStatistics)
            {
                // Each statistic is checked on its own, so a row may fill one and not the other.
                if (HasColumn(dr, "UserCount"))
                    tag.UserCount = Convert.ToInt32(dr["UserCount"]);
                if (HasColumn(dr, "ItemCountOfSite"))
                    tag.ItemCountOfSite = Convert.ToInt32(dr["ItemCountOfSite"]);
            }
            return tag;
        }

        /// <summary>
        /// 从 IDataReader 读取站点标签
        /// </summary>
        public static SiteTag PopulateSiteTagFromIDataReader(IDataReader dr)
        {
            // TagName, ItemCount and UserCount are read without a presence check, so every
            // site-tag query must return them.
            SiteTag tag = new SiteTag();
            tag.TagName = Convert.ToString(dr["TagName"]);
            tag.ItemCount = Convert.ToInt32(dr["ItemCount"]);
            tag.UserCount = Convert.ToInt32(dr["UserCount"]);
            // LastModified is the only field here tested for DBNull; both a missing column and a
            // null value leave the property at its default.
            if (HasColumn(dr, "LastModified") && dr["LastModified"] != DBNull.Value)
                tag.LastModified = Convert.ToDateTime(dr["LastModified"]);
            return tag;
        }

        /// <summary>
        /// 结果集中是否有该列
        /// </summary>
        internal static bool HasColumn(IDataRecord dr, string name)
        {
            // Same scan as the private helper in UserCategoryDataProvider: column names compared
            // without regard to case, returning at the first match.
            for (int i = 0; i < dr.FieldCount; i++)
            {
                if (string.Equals(dr.GetName(i), name, StringComparison.OrdinalIgnoreCase))
                    return true;
            }
            return false;
        }

        #endregion
    }
}

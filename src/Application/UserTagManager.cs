/*
 * Base class for tag logic; subclasses supply the data provider and a cache key prefix. Every
 * lookup by ID or name fetches the user's whole tag dictionary from the provider and scans it
 * linearly. Ownership-checked deletion is built on those lookups. Item-tag links and site tags
 * pass straight through to the provider.
 */
using System;
using System.Collections.Generic;
using DalroNia.Common;

namespace DalroNia.Application
{
    /// <summary>
    /// 用户标签业务逻辑基类（各应用的标签管理器继承它，提供数据提供者）
    /// </summary>
    public abstract class UserTagManager
    {
        /// <summary>
        /// 分隔多个标签的字符
        /// </summary>
        public static readonly char[] SplitCharacters = new char[] { ',', '，', ';', '；', '、', ' ', '　' };

        #region Properties

        /// <summary>
        /// 标签数据提供者
        /// </summary>
        public abstract UserTagDataProvider DataProvider { get; }

        /// <summary>
        /// 缓存键前缀
        /// </summary>
        public abstract string CacheKeyPrefix { get; }

        #endregion

        #region UserTag

        /// <summary>
        /// 用户的全部标签
        /// </summary>
        public List<UserTag> GetUserTags(int userID)
        {
            // The provider keys tags by name; a null result is treated as a user with no tags.
            Dictionary<string, UserTag> tags = DataProvider.GetUserTags(userID);
            // The list takes the order of Dictionary.Values, which the dictionary does not define,
            // so callers should not rely on order.
            return tags == null ? new List<UserTag>() : new List<UserTag>(tags.Values);
        }

        /// <summary>
        /// 按ID获取用户的标签
        /// </summary>
        public UserTag GetUserTag(int tagID, int userID)
        {
            // Each call reloads the full tag set, so a user with n tags costs one provider query
            // plus up to n comparisons.
            foreach (UserTag tag in GetUserTags(userID))
            {
                if (tag.TagID == tagID)
                    return tag;
            }
            return null;
        }

        /// <summary>
        /// 按名称获取用户的标签
        /// </summary>
        public UserTag GetUserTag(string tagName, int userID)
        {
            foreach (UserTag tag in GetUserTags(userID))
            {
                // Names match with current-culture, case-insensitive comparison, and the first
                // match in the unordered list wins.
                if (string.Equals(tag.TagName, tagName, StringComparison.CurrentCultureIgnoreCase))
                    return tag;
            }
            return null;
        }

        /// <summary>
        /// 创建标签，返回新标签ID
        /// </summary>
        public int CreateUserTag(UserTag userTag)
        {
            // The provider returns -1 on failure, and that -1 is written into userTag.TagID and
            // returned, so callers must test for it.
            userTag.TagID = DataProvider.CreateUserTag(userTag);
            return userTag.TagID;
        }

        /// <summary>
        /// 更新标签
        /// </summary>
        public bool UpdateUserTag(UserTag userTag)
        {
            return DataProvider.UpdateUserTag(userTag);
        }

        /// <summary>
        /// 删除用户的标签
        /// </summary>
        public void DeleteUserTag(int tagID, int userID)
        {
            // Deletes only when the tag ID is among this user's tags; otherwise nothing happens
            // and no error is raised.
            if (GetUserTag(tagID, userID) != null)
                DataProvider.DeleteUserTag(tagID);
        }

        #endregion

        #region Item

        /// <summary>
        /// 一个内容的标签
        /// </summary>
        public List<UserTag> GetUserTagsOfItem(int itemID)
        {
            return DataProvider.GetUserTagsOfItem(itemID);
        }

        /// <summary>
        /// 设置一个内容的标签
        /// </summary>
        public void UpdateUserTagsOfItem(int itemID, List<int> tagIDs)
        {
            // Passed through unchanged; what an empty or null list does is up to the provider.
            DataProvider.UpdateUserTagsOfItem(itemID, tagIDs);
        }

        #endregion

        #region SiteTag

        /// <summary>
        /// 站点标签
        /// </summary>
        public PagingDataSet<SiteTag> GetSiteTags(SiteTagQuery query)
        {
            return DataProvider.GetSiteTags(query);
        }

        #endregion
    }
}

/*
 * Singleton manager for the tags users put on their blog posts. It builds on UserTagManager and
 * supplies the blog tag data provider and the "BlogThread" cache key prefix. Overloads that take a
 * useCache flag forward to the base methods. A name-based update creates any tags the user lacks
 * before linking them to a post, and a tag-cloud helper ranks the top site tags into weight levels
 * 1 to 5.
 */
using System;
using System.Collections.Generic;
using DalroNia.Application;

namespace DalroNia.Blog
{
    /// <summary>
    /// 日志的用户标签（博客调用的 UserTagManager.Instance(UserTagItemKeys.BlogThread()) 指向本类）
    /// </summary>
    public class BlogThreadTagManager : UserTagManager
    {
        #region Instance
        private static BlogThreadTagManager _instance = new BlogThreadTagManager();

        public static BlogThreadTagManager Instance()
        {
            return _instance;
        }

        private BlogThreadTagManager()
        {
        }
        #endregion

        public override UserTagDataProvider DataProvider
        {
            get { return BlogThreadTagDataProvider.Instance(); }
        }

        public override string CacheKeyPrefix
        {
            get { return "BlogThread"; }
        }

        /// <summary>
        /// 用户的日志标签
        /// </summary>
        public List<UserTag> GetUserTags(int userID, bool useCache)
        {
            return GetUserTags(userID);
        }

        /// <summary>
        /// 按名称获取用户的日志标签
        /// </summary>
        public UserTag GetUserTag(string tagName, int userID, bool useCache)
        {
            return GetUserTag(tagName, userID);
        }

        /// <summary>
        /// 日志的标签
        /// </summary>
        public List<UserTag> GetUserTagsOfItem(int itemID, bool useCache)
        {
            return GetUserTagsOfItem(itemID);
        }

        /// <summary>
        /// 按标签名设置日志的标签（用户没有的标签先创建）
        /// </summary>
        public void UpdateUserTagsOfItem(int itemID, int userID, List<string> tagNames)
        {
            List<int> tagIDs = new List<int>();
            foreach (string tagName in tagNames)
            {
                // Looks up each name among this user's tags. A tag that isn't found is created
                // first, so its new ID can be linked.
                UserTag tag = GetUserTag(tagName, userID);
                if (tag == null)
                {
                    tag = new UserTag();
                    tag.UserID = userID;
                    tag.TagName = tagName;
                    CreateUserTag(tag);
                }
                // Skips tags whose ID is still not positive after creation and drops repeats, so
                // ["a", "a"] links tag a only once.
                if (tag.TagID > 0 && !tagIDs.Contains(tag.TagID))
                    tagIDs.Add(tag.TagID);
            }
            // Hands the collected IDs to the base overload that takes tag IDs.
            UpdateUserTagsOfItem(itemID, tagIDs);
        }

        /// <summary>
        /// 前 topNumber 个站点标签（标签云）：标签名 -> (级别 1-5，按使用次数，标签)
        /// </summary>
        public Dictionary<string, KeyValuePair<int, SiteTag>> GetTopSiteTagsSortBy(SiteTagsSortBy sortBy, int topNumber)
        {
            // PageSize carries topNumber, so the site tag query asks for that many tags in the
            // chosen order.
            SiteTagQuery query = new SiteTagQuery();
            query.SortBy = sortBy;
            query.PageSize = topNumber;
            List<SiteTag> tags = new List<SiteTag>(GetSiteTags(query).Records);
            // Starting at 1 keeps the division below away from zero, even when every tag has
            // ItemCount 0 or the list is empty.
            int maxCount = 1;
            foreach (SiteTag tag in tags)
                maxCount = Math.Max(maxCount, tag.ItemCount);
            Dictionary<string, KeyValuePair<int, SiteTag>> result = new Dictionary<string, KeyValuePair<int, SiteTag>>();
            foreach (SiteTag tag in tags)
            {
                // For a repeated tag name the first tag seen is kept and later ones are dropped.
                if (!result.ContainsKey(tag.TagName))
                    result.Add(tag.TagName, new KeyValuePair<int, SiteTag>(1 + tag.ItemCount * 4 / maxCount, tag));
            }
            return result;
        }
    }
}

/*
 * Singleton that connects blog threads to the shared post index. Search returns an empty result
 * set until the index directory exists, and otherwise delegates to BlogSearch. IndexQueuedThreads
 * takes up to count queued blog entries from SearchDataProvider. It turns each entry into a
 * PostSearchItem or marks it for deletion, then sends updates and deletions to PostIndexServer. It
 * removes queue entries only after the matching index call returns true. If an index call throws,
 * its entries stay queued for the next run.
 */
using System.Collections.Generic;
using DalroNia.Application;
using DalroNia.Blog;
using DalroNia.Common;
using DalroNia.Configuration;
using DalroNia.Utils;

namespace DalroNia.LuceneSearch
{
    /// <summary>
    /// 日志的全文检索：日志存在共用的内容索引（PostIndexServer）中，搜索由 BlogSearch 完成
    /// </summary>
    public class BlogSearchManager
    {
        private static readonly BlogSearchManager _instance = new BlogSearchManager();

        private BlogSearchManager()
        {
        }

        public static BlogSearchManager Instance()
        {
            return _instance;
        }

        /// <summary>
        /// 搜索日志
        /// </summary>
        public SearchResultDataSet<BlogThread> Search(BlogThreadFullTextQuery query)
        {
            // Checking for the directory avoids opening a searcher on an index that nothing has
            // written yet.
            if (!System.IO.Directory.Exists(SearchConfiguration.Instance().PostIndexDirectory))
                return new SearchResultDataSet<BlogThread>();
            return BlogSearch.Search(query);
        }

        /// <summary>
        /// 把索引队列中的日志（至多 count 项）加入、更新或删出内容索引
        /// </summary>
        public void IndexQueuedThreads(int count)
        {
            SearchDataProvider provider = SearchDataProvider.Instance();
            List<ItemForIndex> updated = new List<ItemForIndex>();
            List<ItemForIndex> deleted = new List<ItemForIndex>();
            List<PostSearchItem> searchItems = new List<PostSearchItem>();
            foreach (ItemForIndex item in provider.GetItemsForIndex(FullTextSearchTypes.BlogThread, count))
            {
                // Delete actions skip the thread lookup. A create or update whose thread is now
                // missing or not public also lands in deleted, so a thread made private drops out
                // of the index.
                PostSearchItem searchItem = item.DataAction == ObjectState.Delete ? null : PopulatePostSearchItem(item.ItemID);
                if (searchItem == null)
                {
                    deleted.Add(item);
                }
                else
                {
                    updated.Add(item);
                    searchItems.Add(searchItem);
                }
            }

            //更新按 UniqueID 先删后加，新的日志同样处理
            if (searchItems.Count > 0 && PostIndexServer.Update(searchItems))
                provider.DeleteItemsForIndex(updated);

            // Must match the UniqueID built in PopulatePostSearchItem. If Blog() returned 3 and
            // ItemID were 42, the term would be "3-42".
            string[] uniqueIDs = new string[deleted.Count];
            for (int i = 0; i < deleted.Count; i++)
                uniqueIDs[i] = string.Format("{0}-{1}", ApplicationIDs.Instance().Blog(), deleted[i].ItemID);
            if (uniqueIDs.Length > 0 && PostIndexServer.Delete(uniqueIDs))
                provider.DeleteItemsForIndex(deleted);
        }

        /// <summary>
        /// 由日志生成索引项（日志不存在或不公开时为null）
        /// </summary>
        private PostSearchItem PopulatePostSearchItem(int threadID)
        {
            BlogThread thread = BlogThreads.GetThread(threadID, null, true);
            // Because non-public threads return null here, IsPublic below is always true.
            if (thread == null || thread.PrivacyStatus != PrivacyStatuses.Public)
                return null;

            PostSearchItem item = new PostSearchItem();
            item.ApplicationID = ApplicationIDs.Instance().Blog();
            item.UniqueID = string.Format("{0}-{1}", item.ApplicationID, thread.ThreadID);
            item.UserID = thread.OwnerUserID;
            item.ThreadID = thread.ThreadID;
            item.Author = thread.Author;
            // Tags are stripped so that HTML markup does not reach the analyzed Subject and Body
            // fields.
            item.Subject = HtmlUtils.StripAllTags(thread.Subject, false);
            item.Body = HtmlUtils.StripAllTags(thread.GetBody(false), false);
            item.SiteCategoryID = thread.SiteCategoryID;
            item.UserCategoryID = thread.UserCategoryID;
            item.SubjectPrefixID = thread.BlogThreadTypeID;
            // A null Tags collection becomes an empty array. The document then still gets an empty
            // TagKeywords field.
            List<string> tags = new List<string>();
            if (thread.Tags != null)
            {
                foreach (UserTag tag in thread.Tags)
                    tags.Add(tag.TagName);
            }
            item.Tags = tags.ToArray();
            item.IsPublic = true;
            item.IsEssential = thread.IsEssential;
            item.AuditingStatus = thread.AuditingStatus;
            item.PostDate = thread.PostDate;
            // Takes the later of the last reply and the post date. A thread with no later reply
            // keeps its PostDate.
            item.LastUpdatedDate = thread.LastRepliedDate > thread.PostDate ? thread.LastRepliedDate : thread.PostDate;
            return item;
        }
    }
}

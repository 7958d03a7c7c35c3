/*
 * A scheduled task that drains pending bookmark index work into PostIndexServer. Execute reads an
 * optional batch size and calls IndexBookmarks. IndexBookmarks fetches up to that many queued
 * items from SearchDataProvider, splits them by action, and sends creates, updates and deletes in
 * that order. A queue entry is removed only after its batch succeeds. Failed creates are rewritten
 * as updates so a later run retries them through the update path.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Lucene.Net.Search;
using DalroNia.Bookmark;
using DalroNia.Common;
using DalroNia.Configuration;
using DalroNia.LuceneSearch;
using DalroNia.Tasks;
using DalroNia.Utils;

namespace DalroNia.LuceneSearch
{
    public class BookmarkIndexTask : ITask
    {
        /// <summary>
        /// The batch size persists across runs on this instance; the count attribute overwrites it
        /// whenever it is present.
        /// </summary>
        private int count = 1000;

        public void Execute(XmlNode node)
        {
            XmlAttribute attribute = node.Attributes["count"];
            if (attribute != null) {
                // If the attribute is present but not a valid integer, TryParse sets count to 0.
                int.TryParse(attribute.Value, out count);
            }

            IndexBookmarks(count);
        }

        private void IndexBookmarks(int count)
        {
            SearchDataProvider provider = SearchDataProvider.Instance();
            IList<ItemForIndex> itemForIndexList = provider.GetItemsForIndex(FullTextSearchTypes.Bookmark, count);

            IList<ItemForIndex> createItemForIndex = new List<ItemForIndex>();
            IList<ItemForIndex> updateItemForIndex = new List<ItemForIndex>();
            IList<ItemForIndex> deleteItemForIndex = new List<ItemForIndex>();

            // Items whose action is none of Create, Update or Delete are left in the queue
            // untouched.
            foreach (ItemForIndex itemForIndex in itemForIndexList) {
                if (itemForIndex.DataAction == ObjectState.Create) {
                    createItemForIndex.Add(itemForIndex);
                } else if (itemForIndex.DataAction == ObjectState.Update) {
                    updateItemForIndex.Add(itemForIndex);
                } else if (itemForIndex.DataAction == ObjectState.Delete) {
                    deleteItemForIndex.Add(itemForIndex);
                }
            }

            IList<PostSearchItem> postSearchItemsForCreate = new List<PostSearchItem>();
            foreach (ItemForIndex itemForIndex in createItemForIndex) {
                postSearchItemsForCreate.Add(PopulatePostSearchItemFromItemForIndex(itemForIndex));
            }

            // The whole create batch succeeds or fails together. On failure the entries are
            // switched to Update and saved, so the next run sends them through Update instead of
            // Insert.
            if (PostIndexServer.Insert(postSearchItemsForCreate)) {
                provider.DeleteItemsForIndex(createItemForIndex);
            } else {
                foreach (ItemForIndex itemForIndex in createItemForIndex) {
                    itemForIndex.DataAction = ObjectState.Update;
                }

                provider.UpdateItemsForIndex(createItemForIndex);
            }

            IList<PostSearchItem> postSearchItemsForUpdate = new List<PostSearchItem>();
            foreach (ItemForIndex itemForIndex in updateItemForIndex) {
                postSearchItemsForUpdate.Add(PopulatePostSearchItemFromItemForIndex(itemForIndex));
            }

            // Only success clears the update entries; otherwise they stay queued as they were.
            if (PostIndexServer.Update(postSearchItemsForUpdate)) {
                provider.DeleteItemsForIndex(updateItemForIndex);
            }

            string[] uniqueIds = new string[deleteItemForIndex.Count];

            for (int i = 0; i < deleteItemForIndex.Count; i++) {
                // Built the same way as UniqueID in PopulatePostSearchItemFromItemForIndex: the
                // bookmark application ID, a hyphen, and the item ID. Item 42 therefore maps to
                // the same key it was indexed under.
                uniqueIds[i] = string.Format("{0}-{1}", ApplicationIDs.Instance().Bookmark(), deleteItemForIndex[i].ItemID);
            }

            if (PostIndexServer.Delete(uniqueIds)) {
                provider.DeleteItemsForIndex(deleteItemForIndex);
            }
        }

        private PostSearchItem PopulatePostSearchItemFromItemForIndex(ItemForIndex itemForIndex)
        {
            PostSearchItem postSearchItem = null;
            DalroNia.Bookmark.Bookmark bookmark = Bookmarks.GetBookmark(itemForIndex.ItemID, true);

            // A bookmark that cannot be loaded yields null instead of an item.
            if (bookmark == null) return null;

            postSearchItem = new PostSearchItem();
            postSearchItem.ApplicationID = ApplicationIDs.Instance().Bookmark();
            postSearchItem.UniqueID = string.Format("{0}-{1}", postSearchItem.ApplicationID, bookmark.BookmarkID);
            postSearchItem.UserID = bookmark.UserID;
            postSearchItem.ThreadID = bookmark.BookmarkID;
            postSearchItem.Author = bookmark.Author;
            // Title and body are stripped of tags so only their text is indexed.
            postSearchItem.Subject = HtmlUtils.StripAllTags(bookmark.Title, false);
            postSearchItem.Body = HtmlUtils.StripAllTags(bookmark.Body, false);
            postSearchItem.SiteCategoryID = bookmark.SiteCategoryID;
            if (bookmark.Tags.Count > 0) {
                string[] tags = new string[bookmark.Tags.Count];
                for (int i = 0; i < bookmark.Tags.Count; i++) {
                    tags[i] = bookmark.Tags[i].TagName;
                }
                postSearchItem.Tags = tags;
            }
            postSearchItem.IsPublic = bookmark.IsPublic;
            postSearchItem.AuditingStatus = bookmark.AuditingStatus;
            postSearchItem.PostDate = bookmark.DateCreated;
            // LastUpdatedDate records the indexing time, not the bookmark's edit time.
            postSearchItem.LastUpdatedDate = DateTime.Now;

            // Fetches every user's copy of this bookmark, public or not, in one unpaged result, so
            // RelativeUserIDs lists everyone who saved it.
            UserBookmarkQuery query = new UserBookmarkQuery();
            query.BookmarkID = bookmark.BookmarkID;
            query.IsPublic = null;
            query.IncludeTags = true;
            query.PageSize = int.MaxValue;
            query.EnablePaging = false;

            PagingDataSet<UserBookmark> users = Bookmarks.GetUserBookmarks(query);
            // When nobody holds a copy, RelativeUserIDs is left unset.
            if (users != null && users.Records.Count > 0) {
                int[] relativeUserIDs = new int[users.Records.Count];
                for (int i = 0; i < users.Records.Count; i++) {
                    relativeUserIDs[i] = users.Records[i].UserID;
                }
                postSearchItem.RelativeUserIDs = relativeUserIDs;
            }

            return postSearchItem;
        }
    }
}

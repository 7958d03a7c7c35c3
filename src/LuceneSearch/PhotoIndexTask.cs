/*
 * Pushes queued gallery changes into the full-text search index. Execute reads an optional count
 * attribute as the batch size, and IndexPosts then fetches queued items with that count. It splits
 * the items by action into adds, updates and deletes and sends each group to PostIndexServer. A
 * group's queue rows are removed only when its index call reports success. Failed adds are
 * requeued as updates, while failed updates and deletes stay queued unchanged. Index entries are
 * keyed as the application ID, a hyphen, then an ID.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using DalroNia.Tasks;
using DalroNia.Common;
using DalroNia.Configuration;
using DalroNia.Gallery;
using DalroNia.Utils;

namespace DalroNia.LuceneSearch
{
    public class PhotoIndexTask : ITask
    {
        /// <summary>
        /// Batch size used when the task node has no count attribute.
        /// </summary>
        private int count = 1000;

        #region ITask 成员

        public void Execute(XmlNode node)
        {
            XmlAttribute attributeCount = node.Attributes["count"];
            if (attributeCount != null)
            {
                // A value that fails to parse sets count to 0 through the out parameter, not back
                // to 1000. The field itself is overwritten, so the new value would remain for
                // later runs on the same instance.
                int.TryParse(attributeCount.Value, out count);
            }

            IndexPosts(count);
        }

        private void IndexPosts(int count)
        {
            SearchDataProvider provider = SearchDataProvider.Instance();

            IList<ItemForIndex> items = provider.GetItemsForIndex(FullTextSearchTypes.GalleryThread, count);
            IList<ItemForIndex> addItems = new List<ItemForIndex>();
            IList<ItemForIndex> updateItems = new List<ItemForIndex>();
            IList<ItemForIndex> deleteItems = new List<ItemForIndex>();

            // Items with any other action land in none of the lists and are not removed from the
            // queue.
            foreach (ItemForIndex item in items)
            {
                if (item.DataAction == ObjectState.Create)
                {
                    addItems.Add(item);
                }
                else if (item.DataAction == ObjectState.Update)
                {
                    updateItems.Add(item);
                }
                else if (item.DataAction == ObjectState.Delete)
                {
                    deleteItems.Add(item);
                }
            }

            IList<PostSearchItem> addSearchItems = new List<PostSearchItem>();

            foreach (ItemForIndex photoItemForIndex in addItems)
            {
                // The helper yields null when the photo or its section no longer exists.
                addSearchItems.Add(PopulatePostSearchItemFromItemForIndex(photoItemForIndex));
            }

            if (PostIndexServer.Insert(addSearchItems))
            {
                provider.DeleteItemsForIndex(addItems);
            }
            else//修改状态
            {
                // Relabelling failed adds as updates sends them down the update path when they are
                // next fetched.
                foreach (ItemForIndex photoItemForIndex in addItems)
                {
                    photoItemForIndex.DataAction = ObjectState.Update;
                }
                provider.UpdateItemsForIndex(addItems);
            }

            IList<PostSearchItem> updateSearchItems = new List<PostSearchItem>();
            foreach (ItemForIndex photoItemForIndex in updateItems)
            {
                updateSearchItems.Add(PopulatePostSearchItemFromItemForIndex(photoItemForIndex));
            }
            // With no else branch, failed updates keep their queue rows and action unchanged.
            if (PostIndexServer.Update(updateSearchItems))
            {
                provider.DeleteItemsForIndex(updateItems);
            }


            String[] itemIds = new String[deleteItems.Count];
            for (int i = 0; i < deleteItems.Count; i++)
            {
                // Uses the same application-ID-hyphen-ID format as UniqueID in the helper. For
                // example, application ID 5 and item 42 give "5-42".
                itemIds[i] = string.Format("{0}-{1}", ApplicationIDs.Instance().Gallery(), deleteItems[i].ItemID);
            }

            if (PostIndexServer.Delete(itemIds))
            {
                provider.DeleteItemsForIndex(deleteItems);
            }
        }

        /// <summary>
        /// Loads the photo and builds a search entry from it and its section. Returns null when
        /// either the photo or its section is missing.
        /// </summary>
        private PostSearchItem PopulatePostSearchItemFromItemForIndex(ItemForIndex itemForIndex)
        {
            PostSearchItem postSearchItem = null;

            DalroNia.Gallery.Photo photo = DalroNia.Gallery.Photos.GetPhoto(itemForIndex.ItemID, false, true, true);

            if (photo == null) { return null; }

            PhotoSection section = photo.Section;

            if (section != null)
            {
                postSearchItem = new PostSearchItem();

                postSearchItem.ApplicationID = ApplicationIDs.Instance().Gallery();
                postSearchItem.UniqueID = string.Format("{0}-{1}", postSearchItem.ApplicationID, photo.ThreadID);

                postSearchItem.UserID = photo.OwnerUserID;

                postSearchItem.SectionName = section.SectionName;

                postSearchItem.ThreadID = photo.ThreadID;
                postSearchItem.Author = photo.Author;

                // HTML tags are stripped from subject and body so that plain text is indexed.
                postSearchItem.Subject = HtmlUtils.StripAllTags(photo.Subject,false);

                postSearchItem.Body = HtmlUtils.StripAllTags(photo.Body,false);

                postSearchItem.UserCategoryID = photo.UserCategoryID;

                // A missing user category is indexed as an empty name rather than null.
                if (photo.UserCategory != null) postSearchItem.UserCategoryName = photo.UserCategory.CategoryName;
                else postSearchItem.UserCategoryName = string.Empty;

                postSearchItem.SiteCategoryID = photo.SiteCategoryID;

                // Tags stays unset when the photo has no user tags. Otherwise each tag name is
                // copied in order.
                if (photo.UserTags.Count > 0)
                {
                    String[] siteTags = new String[photo.UserTags.Count];
                    for (int i = 0; i < photo.UserTags.Count; i++)
                    {
                        siteTags[i] = photo.UserTags[i].TagName;
                    }

                    postSearchItem.Tags = siteTags;
                }

                postSearchItem.IsPublic = photo.IsPublic;
                postSearchItem.IsEssential = photo.IsEssential;

                postSearchItem.AuditingStatus = photo.AuditingStatus;

                // Both date fields take LastRepliedDate.
                postSearchItem.PostDate = photo.LastRepliedDate;
                postSearchItem.LastUpdatedDate = photo.LastRepliedDate;

            }

            return postSearchItem;
        }

        #endregion
    }
}

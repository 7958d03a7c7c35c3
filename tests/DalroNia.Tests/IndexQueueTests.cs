using System.Collections.Generic;
using System.IO;
using System.Linq;
using DalroNia.Common;
using DalroNia.Configuration;
using DalroNia.LuceneSearch;
using DalroNia.LuceneSearch.Analysis;
using Lucene.Net.Index;
using Lucene.Net.QueryParsers.Classic;
using Lucene.Net.Search;
using Lucene.Net.Store;
using Lucene.Net.Util;
using Xunit;

namespace DalroNia.Tests
{
    /// <summary>
    /// The index queue (SearchDataProvider, pribenix_ItemsForIndex) and the shared content index (PostIndexServer).
    /// The tasks that empty the queue (BookmarkIndexTask, PhotoIndexTask) come with their applications; this test
    /// takes the same steps they take: read the queue, index the items, take them off the queue.
    /// </summary>
    [Collection("Site")]
    public class IndexQueueTests
    {
        public IndexQueueTests(InstalledSite site)
        {
            // The constructor runs before each test, so the configuration and provider below
            // always find the site's paths.
            InProcessSite.Enter();
        }

        [Fact]
        public void QueuedItems_AreIndexed_ThenTakenOffTheQueue_AndFound()
        {
            // Starts from an empty index so documents from earlier runs cannot turn up in Find.
            if (System.IO.Directory.Exists(SearchConfiguration.Instance().PostIndexDirectory))
                System.IO.Directory.Delete(SearchConfiguration.Instance().PostIndexDirectory, true);
            SearchDataProvider provider = SearchDataProvider.Instance();
            provider.CreateUpdateDeleteItemForIndex(new ItemForIndex { ItemID = 301, SearchType = FullTextSearchTypes.Bookmark, DataAction = ObjectState.Create }, DataProviderAction.Create);
            provider.CreateUpdateDeleteItemForIndex(new ItemForIndex { ItemID = 302, SearchType = FullTextSearchTypes.Bookmark, DataAction = ObjectState.Create }, DataProviderAction.Create);
            // The same ItemID under a second search type is a separate queue entry, so it must not
            // show up in the Bookmark list.
            provider.CreateUpdateDeleteItemForIndex(new ItemForIndex { ItemID = 301, SearchType = FullTextSearchTypes.GalleryPhoto, DataAction = ObjectState.Create }, DataProviderAction.Create);

            IList<ItemForIndex> queued = provider.GetItemsForIndex(FullTextSearchTypes.Bookmark, 1000);
            // The queue is expected to return items in the order they were queued: 301, then 302.
            Assert.Equal(new[] { 301, 302 }, queued.Select(i => i.ItemID));
            Assert.Equal(new[] { 301 }, provider.GetItemsForIndex(FullTextSearchTypes.GalleryThread, 1000).Select(i => i.ItemID));

            // queued[1] is item 302.
            queued[1].DataAction = ObjectState.Update;
            provider.UpdateItemsForIndex(new List<ItemForIndex> { queued[1] });
            Assert.Equal(ObjectState.Update, provider.GetItemsForIndex(FullTextSearchTypes.Bookmark, 1000)[1].DataAction);

            // Each document's UniqueID is "25-" plus the item's ID, for example "25-301". Find
            // returns these IDs.
            Assert.True(PostIndexServer.Insert(queued.Select(i => Item(i.ItemID, "上海的书签 bookmark " + i.ItemID)).ToList()));
            // Replaces the whole document for 302. Afterwards 上海 matches only 25-301 and 北京
            // matches only 25-302.
            Assert.True(PostIndexServer.Update(new List<PostSearchItem> { Item(302, "北京的书签") }));
            provider.DeleteItemsForIndex(queued);
            Assert.Empty(provider.GetItemsForIndex(FullTextSearchTypes.Bookmark, 1000));
            // the real task takes a batch whose bookmarks are all gone off the queue too
            provider.CreateUpdateDeleteItemForIndex(new ItemForIndex { ItemID = 303, SearchType = FullTextSearchTypes.Bookmark, DataAction = ObjectState.Create }, DataProviderAction.Create);
            // The task gets an empty "add" element, so it runs with no settings of its own.
            new BookmarkIndexTask().Execute(new System.Xml.XmlDocument().CreateElement("add"));
            Assert.Empty(provider.GetItemsForIndex(FullTextSearchTypes.Bookmark, 1000));

            Assert.Equal(new[] { "25-301" }, Find("上海"));
            Assert.Equal(new[] { "25-302" }, Find("北京"));
            Assert.True(PostIndexServer.Delete(new[] { "25-302" }));
            Assert.Empty(Find("北京"));
        }

        private static PostSearchItem Item(int id, string subject)
        {
            // IsPublic must be true, or the IsPublic clause in Find filters the document out.
            // ApplicationID 25 matches the "25-" prefix.
            return new PostSearchItem { ApplicationID = 25, UniqueID = "25-" + id, ThreadID = id, UserID = 1, Author = "admin", Subject = subject, Body = subject, IsPublic = true, Tags = new[] { "书签" } };
        }

        private static string[] Find(string keyword)
        {
            using (IndexReader reader = DirectoryReader.Open(FSDirectory.Open(new DirectoryInfo(SearchConfiguration.Instance().PostIndexDirectory))))
            {
                var query = new BooleanQuery();
                // Both clauses are MUST, so a hit has to be public and match the keyword.
                query.Add(new TermQuery(new Term(PostIndexFields.IsPublic, "true")), Occur.MUST);
                query.Add(new MultiFieldQueryParser(LuceneVersion.LUCENE_48, new[] { PostIndexFields.Subject, PostIndexFields.Body }, new ThesaurusAnalyzer()).Parse(keyword), Occur.MUST);
                var searcher = new IndexSearcher(reader);
                // Returns at most the 10 best-scoring hits.
                return searcher.Search(query, 10).ScoreDocs.Select(d => searcher.Doc(d.Doc).Get(PostIndexFields.UniqueID)).ToArray();
            }
        }
    }
}

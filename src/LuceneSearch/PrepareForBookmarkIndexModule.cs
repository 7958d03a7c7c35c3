/*
 * Queues bookmark search-index work by writing ItemForIndex entries through SearchDataProvider
 * whenever a bookmark, or a user's copy of it, changes. Each entry names the bookmark ID and
 * search type, and DataAction carries what the indexer should do.
 */
using DalroNia.Bookmark;
using System.Xml;

namespace DalroNia.LuceneSearch
{
    public class PrepareForBookmarkIndexModule : IBookmarkModule
    {
        public void Init(BookmarkEventManager em, XmlNode node)
        {
            em.AfterBookmarkChange += new BookmarkEventHandler(em_AfterBookmarkChange);

            em.AfterUserBookmarkChange += new UserBookmarkEventHandler(em_AfterUserBookmarkChange);
        }

        void em_AfterBookmarkChange(DalroNia.Bookmark.Bookmark bookmark, Common.GlobalEventArgs e)
        {
            if (bookmark == null || (e.State != Common.ObjectState.Create && e.State != Common.ObjectState.Update && e.State != Common.ObjectState.Delete)) { return; }

            ItemForIndex item = new ItemForIndex();

            item.ItemID = bookmark.BookmarkID;
            item.SearchType = FullTextSearchTypes.Bookmark;
            item.DataAction = e.State;
            // Create here adds the queue entry itself; the index action travels in DataAction.
            SearchDataProvider.Instance().CreateUpdateDeleteItemForIndex(item, Common.DataProviderAction.Create);
        }

        void em_AfterUserBookmarkChange(UserBookmark userBookmark, Common.GlobalEventArgs e)
        {
            if (userBookmark == null || (e.State != Common.ObjectState.Create && e.State != Common.ObjectState.Delete)) { return; }

            ItemForIndex item = new ItemForIndex();

            item.ItemID = userBookmark.BookmarkID;
            item.SearchType = FullTextSearchTypes.Bookmark;
            // A user adding or removing their copy is queued as an update of the shared bookmark's
            // entry, keyed by BookmarkID.
            item.DataAction = Common.ObjectState.Update;
            SearchDataProvider.Instance().CreateUpdateDeleteItemForIndex(item, Common.DataProviderAction.Create);
        }
    }
}

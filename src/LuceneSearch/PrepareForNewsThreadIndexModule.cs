/*
 * Listens for news thread changes and records each created, updated or deleted thread as an item
 * for search indexing. The item holds the thread ID, the news search type code and the kind of
 * change. Init must attach the handler before any change is recorded.
 */
using System.Xml.Linq;
using DalroNia.Common;
using DalroNia.News;

namespace DalroNia.LuceneSearch
{
    public class PrepareForNewsThreadIndexModule : INewsModule
    {
        public void Init(NewsEventManager em, XElement node)
        {
            em.AfterNewsThreadChange += new NewsThreadEventHandler(em_AfterNewsThreadChange);
        }

        void em_AfterNewsThreadChange(NewsThread thread, GlobalEventArgs e)
        {
            // A null thread or any other state is ignored, so no item is written for it.
            if (thread!= null &&
                (e.State == ObjectState.Create || e.State == ObjectState.Delete
                || e.State == ObjectState.Update))
            {
                ItemForIndex itemForIndex = new ItemForIndex();

                itemForIndex.ItemID = thread.ThreadID;
                itemForIndex.SearchTypeCode = NewsSearchTypeSettings.CODE;
                itemForIndex.DataAction = e.State;

                // The provider action is always Create, which adds a new item record, while
                // DataAction carries whether the thread was created, updated or deleted.
                SearchDataProvider.Instance().CreateUpdateDeleteItemForIndex(itemForIndex, DataProviderAction.Create);


            }
        }
    }
}

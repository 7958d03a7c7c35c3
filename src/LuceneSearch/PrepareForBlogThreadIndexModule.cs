/*
 * Queues blog threads for the Lucene search index after they are created, updated or deleted.
 * Public threads are queued with the same action as the event. An update to a non-public thread is
 * queued as a delete, so a thread made non-public leaves the index. New or deleted non-public
 * threads are not queued.
 */
using DalroNia.Blog;
using System.Xml.Linq;
using DalroNia.Common;

namespace DalroNia.LuceneSearch
{
    public class PrepareForBlogThreadIndexModule : IBlogModule
    {
        public void Init(BlogEventManager em, XElement node)
        {
            em.AfterBlogThreadChange += new BlogThreadEventHandler(em_AfterBlogThreadChange);
        }

        void em_AfterBlogThreadChange(BlogThread blogThread, GlobalEventArgs e)
        {
            if (blogThread != null && (e.State == ObjectState.New || e.State == ObjectState.Update || e.State == ObjectState.Delete))
            {
                if (blogThread.PrivacyStatus == PrivacyStatuses.Public || e.State == ObjectState.Update)
                {
                    ItemForIndex item = new ItemForIndex();
                    item.ItemID = blogThread.ThreadID;
                    item.SearchTypeCode = BlogSearchTypeSettings.CODE;
                    // For example, an updated public thread is queued as Update, and an updated
                    // private thread is queued as Delete.
                    item.DataAction = blogThread.PrivacyStatus == PrivacyStatuses.Public ? e.State : ObjectState.Delete;

                    SearchDataProvider.Instance().CreateUpdateDeleteItemForIndex(item, DataProviderAction.None);
                }
            }
        }
    }
}

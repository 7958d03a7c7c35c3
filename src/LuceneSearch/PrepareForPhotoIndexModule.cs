/*
 * Feeds photo changes to the full-text search indexer. Init subscribes to the photo event
 * manager's AfterPhotoThreadChange event. For each create, update or delete of a non-null photo,
 * the handler records an ItemForIndex that holds the thread ID, the gallery-photo search type and
 * the change state.
 */
using DalroNia.Gallery;
using System.Xml;
using DalroNia.Common;
using DalroNia.Utils;

namespace DalroNia.LuceneSearch
{
    public class PrepareForPhotoIndexModule : IPhotoModule
    {
        public void Init(PhotoEventManager em, XmlNode node)
        {
            em.AfterPhotoThreadChange += new PhotoThreadEventHandler(em_AfterPhotoThreadChange);
        }
        private void em_AfterPhotoThreadChange(Photo photo, GlobalEventArgs e)
        {
            // Any other event state, or a null photo, is ignored.
            if (photo != null
                && (e.State == ObjectState.Create
                    || e.State == ObjectState.Update
                    || e.State == ObjectState.Delete))
            {
                ItemForIndex item = new ItemForIndex();
                item.ItemID = photo.ThreadID;
                item.SearchType = FullTextSearchTypes.GalleryPhoto;
                item.DataAction = e.State;
                // The photo's change kind travels in DataAction. The provider action passed here
                // is Create for every state.
                SearchDataProvider.Instance().CreateUpdateDeleteItemForIndex(item, DataProviderAction.Create);
            }
        }


    }
}

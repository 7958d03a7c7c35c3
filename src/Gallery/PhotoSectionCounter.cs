/*
 * Counts photo section events in the shared counter dictionary under this type's full name; on
 * SaveQueue it passes the requeued counts to the gallery provider's section save.
 */
using System.Collections.Generic;

using DalroNia.Common;

namespace DalroNia.Gallery
{
    public class PhotoSectionCounter : Counter
    {
        /// <param name="counters"></param>
        public PhotoSectionCounter(Dictionary<string, Counter> counters)
            : base(counters, typeof(PhotoSectionCounter).FullName) { }

        public override void SaveQueue()
        {
            Dictionary<int, CountObject> dicCountObjects = ReQueue();

            GalleryDataProvider.Instance().SavePhotoSectionCounterQueue(dicCountObjects);
        }
    }
}

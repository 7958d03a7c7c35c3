/*
 * Counts photo events in the shared counter dictionary under this type's full name; on SaveQueue
 * it hands the requeued counts to the gallery data provider.
 */
using System.Collections.Generic;

using DalroNia.Common;

namespace DalroNia.Gallery
{
    public class PhotoCounter : Counter
    {
        /// <param name="counters"></param>
        public PhotoCounter(Dictionary<string, Counter> counters)
            : base(counters, typeof(PhotoCounter).FullName) { }

        public override void SaveQueue()
        {
            Dictionary<int, CountObject> dicCountObjects = ReQueue();

            GalleryDataProvider.Instance().SavePhotoCounterQueue(dicCountObjects);
        }
    }
}

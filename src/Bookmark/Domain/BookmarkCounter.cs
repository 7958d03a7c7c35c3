/*
 * Counts bookmark hits under this type's full name. SaveQueue drains the queued counts through
 * ReQueue and passes them to the bookmark data provider to be written.
 */
using System.Collections.Generic;

using DalroNia.Common;

namespace DalroNia.Bookmark
{
    /// <summary>
    /// 书签点击计数器：队列中的点击数通过 SaveBookmarkCounterQueue 写入数据库
    /// </summary>
    public class BookmarkCounter : Counter
    {
        /// <param name="counters"></param>
        public BookmarkCounter(Dictionary<string, Counter> counters)
            : base(counters, typeof(BookmarkCounter).FullName) { }

        public override void SaveQueue()
        {
            Dictionary<int, CountObject> dicCountObjects = ReQueue();

            BookmarkDataProvider.Instance().SaveBookmarkCounterQueue(dicCountObjects);
        }
    }
}

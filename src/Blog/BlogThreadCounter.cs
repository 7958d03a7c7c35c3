/*
 * Flushes queued RSS view increments for blog posts to the blog data provider and returns how many
 * posts were updated.
 */
using System.Collections.Generic;
using DalroNia.Common;

namespace DalroNia.Blog
{
    /// <summary>
    /// 日志的浏览计数（RSS 阅读器中的 AggView 图片）
    /// </summary>
    public class BlogThreadCounter : Counter
    {
        public override int ExecQueue()
        {
            Dictionary<int, int> rssViewCounts = base.DequeueIncreaseCounts(IncreasableCountTypes.EntryView);
            // When nothing was queued it returns 0 without calling the provider.
            if (rssViewCounts == null || rssViewCounts.Count == 0)
                return 0;
            // The second dictionary is passed empty, so only the dequeued view counts are handed
            // over.
            BlogDataProvider.Instance().SaveBlogThreadCounterQueue(rssViewCounts, new Dictionary<int, int>());
            return rssViewCounts.Count;
        }
    }
}

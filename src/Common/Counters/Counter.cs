/*
 * Adds up per-item counts in memory, grouped by count type, until a background task drains them.
 * Increments and dequeues share one lock, and each dequeue hands back the whole pending batch and
 * leaves an empty one in its place, so each increment is handed out by at most one dequeue. By
 * default ExecQueue delegates to SaveQueue and reports 0 items.
 */
using System.Collections.Generic;

namespace DalroNia.Common
{
    /// <summary>
    /// 计数器基类：在内存中按计数类型累加各对象的计数，由计数任务（CountersTask）定时写入数据库。
    /// 子类重写 ExecQueue（取 DequeueIncreaseCounts/DequeueReCounts）或 SaveQueue（取 ReQueue）
    /// </summary>
    public abstract class Counter
    {
        private readonly object sync = new object();
        /// <summary>
        /// Maps count type to (item ID to pending increments); an inner dictionary exists only
        /// after its first increment.
        /// </summary>
        private Dictionary<IncreasableCountTypes, Dictionary<int, int>> increaseCounts = new Dictionary<IncreasableCountTypes, Dictionary<int, int>>();
        private List<int> reCounts = new List<int>();

        /// <summary>
        /// Used by CounterFactory's Activator path, which requires the subclass to have a public
        /// parameterless constructor.
        /// </summary>
        protected Counter()
        {
        }

        /// <summary>
        /// 构造并以 key 登记到计数器集合中
        /// </summary>
        protected Counter(Dictionary<string, Counter> counters, string key)
        {
            // CounterFactory reads the instance back by the type's FullName, so subclasses must
            // pass that as the key; a repeated key replaces the earlier counter.
            counters[key] = this;
        }

        #region 累加

        /// <summary>
        /// 对象的某类计数加1
        /// </summary>
        public void IncreaseCount(IncreasableCountTypes countType, int itemID)
        {
            lock (sync)
            {
                Dictionary<int, int> counts;
                if (!increaseCounts.TryGetValue(countType, out counts))
                {
                    counts = new Dictionary<int, int>();
                    increaseCounts[countType] = counts;
                }
                int count;
                // TryGetValue leaves count at 0 for a new item, so two AddWebView(7) calls yield
                // {ViewCount: {7: 2}}.
                counts.TryGetValue(itemID, out count);
                counts[itemID] = count + 1;
            }
        }

        /// <summary>
        /// 对象的网页浏览数加1
        /// </summary>
        public void AddWebView(int itemID)
        {
            IncreaseCount(IncreasableCountTypes.ViewCount, itemID);
        }

        #endregion

        #region 出队

        /// <summary>
        /// 取出并清空某类计数的队列（对象ID -> 累加数）
        /// </summary>
        protected Dictionary<int, int> DequeueIncreaseCounts(IncreasableCountTypes countType)
        {
            lock (sync)
            {
                Dictionary<int, int> counts;
                if (!increaseCounts.TryGetValue(countType, out counts))
                    return new Dictionary<int, int>();
                // Removing the inner dictionary detaches it, so the caller can read it outside the
                // lock while new increments go into a fresh dictionary.
                increaseCounts.Remove(countType);
                return counts;
            }
        }

        /// <summary>
        /// 取出并清空需要重新统计的对象ID
        /// </summary>
        protected List<int> DequeueReCounts()
        {
            lock (sync)
            {
                List<int> keys = reCounts;
                reCounts = new List<int>();
                return keys;
            }
        }

        /// <summary>
        /// 取出并清空浏览数队列（对象ID -> CountObject）
        /// </summary>
        protected Dictionary<int, CountObject> ReQueue()
        {
            Dictionary<int, CountObject> countObjects = new Dictionary<int, CountObject>();
            foreach (KeyValuePair<int, int> pair in DequeueIncreaseCounts(IncreasableCountTypes.ViewCount))
                countObjects[pair.Key] = new CountObject { WebViewCount = pair.Value };
            return countObjects;
        }

        #endregion

        /// <summary>
        /// 把队列写入数据库，返回处理的对象数
        /// </summary>
        public virtual int ExecQueue()
        {
            SaveQueue();
            return 0;
        }

        /// <summary>
        /// 把队列写入数据库
        /// </summary>
        public virtual void SaveQueue()
        {
        }
    }
}

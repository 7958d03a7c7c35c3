/*
 * Defines the queue through which changed items wait for full-text indexing, and hands out one
 * process-wide implementation chosen by the provider entry named SearchDataProviderName. By the
 * abstract members, a cycle is GetItemsForIndex, index the items, then DeleteItemsForIndex, with
 * UpdateItemsForIndex to store a changed action.
 */
using System.Collections.Generic;
using DalroNia.Common;
using DalroNia.Configuration;

namespace DalroNia.LuceneSearch
{
    /// <summary>
    /// 索引队列的数据提供者：各应用的模块把变化的条目放入队列，索引任务取出后建立索引
    /// </summary>
    public abstract class SearchDataProvider
    {
        /// <summary>
        /// PRIBENIX.config 中的提供者名称
        /// </summary>
        public static readonly string SearchDataProviderName = "SearchDataProvider";

        /// <summary>
        /// Shared by all callers once created; sync guards only its first creation.
        /// </summary>
        private static SearchDataProvider _defaultInstance = null;
        private static readonly object sync = new object();

        /// <summary>
        /// 获取配置的实例
        /// </summary>
        public static SearchDataProvider Instance()
        {
            // Checked without the lock so later calls skip locking, and again inside it so two
            // threads racing on the first call create just one instance; if the created object is
            // not a SearchDataProvider the cast yields null and the next call tries again.
            if (_defaultInstance == null)
            {
                lock (sync)
                {
                    if (_defaultInstance == null)
                        _defaultInstance = DataProviders.CreateInstance(PRIBENIXConfig.Instance().Providers[SearchDataProviderName]) as SearchDataProvider;
                }
            }
            return _defaultInstance;
        }

        /// <summary>
        /// 维护索引队列：Delete 移出队列，Update 修改条目的操作，其他放入队列
        /// </summary>
        public abstract void CreateUpdateDeleteItemForIndex(ItemForIndex item, DataProviderAction action);

        /// <summary>
        /// 按放入的先后取出某搜索类型最多 count 个等待建立索引的条目
        /// </summary>
        public abstract IList<ItemForIndex> GetItemsForIndex(FullTextSearchTypes searchType, int count);

        /// <summary>
        /// 把已建立索引的条目移出队列
        /// </summary>
        public abstract void DeleteItemsForIndex(IList<ItemForIndex> items);

        /// <summary>
        /// 保存条目的新操作（如创建失败后改为更新）
        /// </summary>
        public abstract void UpdateItemsForIndex(IList<ItemForIndex> items);
    }
}

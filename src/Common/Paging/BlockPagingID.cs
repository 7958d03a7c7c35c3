/*
 * Keeps an ordered block of content IDs with a running total, so pages can be served from memory
 * and the block edited in place. The constructor copies the IDs and raises the total to at least
 * their count. GetPagingIDs and GetTopIDs slice the list. InsertIntoFirst, Add and Remove edit the
 * list and move the total by one for each real change.
 */
using System;
using System.Collections.Generic;

namespace DalroNia.Common
{
    /// <summary>
    /// 一块（若干页）内容ID的缓存：数据库一次取出前几页的ID，翻页时在其中取当前页；
    /// 有新内容时插到最前面，删除时移除，避免整块缓存失效
    /// </summary>
    [Serializable]
    public class BlockPagingID
    {
        private readonly List<int> ids;
        private int totalRecords;

        /// <param name="ids">按显示顺序排列的ID</param>
        public BlockPagingID(IList<int> ids)
            : this(ids, ids == null ? 0 : ids.Count)
        {
        }

        /// <param name="ids">按显示顺序排列的ID</param>
        /// <param name="totalRecords">数据库中符合条件的总记录数（可多于ids的个数）</param>
        public BlockPagingID(IList<int> ids, int totalRecords)
        {
            // Copying keeps later edits to the caller's list out of the block; null gives an empty
            // block.
            this.ids = ids == null ? new List<int>() : new List<int>(ids);
            // Example: 30 IDs with a total of 12 stores 30, since the total can never be below the
            // number of IDs held.
            this.totalRecords = Math.Max(totalRecords, this.ids.Count);
        }

        /// <summary>
        /// 总记录数
        /// </summary>
        public int TotalRecords
        {
            get { return totalRecords; }
        }

        /// <summary>
        /// 全部ID（返回内部列表本身）
        /// </summary>
        public List<int> GetAll()
        {
            // Edits made through the returned list do not update totalRecords.
            return ids;
        }

        /// <summary>
        /// 某一页的ID
        /// </summary>
        /// <param name="pageSize">每页记录数</param>
        /// <param name="pageIndex">页码（从1开始）</param>
        public List<int> GetPagingIDs(int pageSize, int pageIndex)
        {
            if (pageSize <= 0)
                return new List<int>();
            if (pageIndex < 1)
                pageIndex = 1;

            // Computed as a long so a huge pageIndex cannot overflow; with pageSize 20 and
            // pageIndex 3, start is 40, and 45 IDs give a page of the last 5.
            long start = (long)pageSize * (pageIndex - 1);
            if (start >= ids.Count)
                return new List<int>();
            return ids.GetRange((int)start, Math.Min(pageSize, ids.Count - (int)start));
        }

        /// <summary>
        /// 前若干个ID
        /// </summary>
        public List<int> GetTopIDs(int topNumber)
        {
            return GetPagingIDs(topNumber, 1);
        }

        /// <summary>
        /// 在最前面插入ID（已存在时移到最前面）
        /// </summary>
        public void InsertIntoFirst(int id)
        {
            // Moving an existing ID to the front leaves the total unchanged, because this
            // decrement cancels the increment below.
            if (ids.Remove(id))
                totalRecords--;
            ids.Insert(0, id);
            totalRecords++;
        }

        /// <summary>
        /// 在最后追加ID（已存在时不再追加）
        /// </summary>
        public void Add(int id)
        {
            if (ids.Contains(id))
                return;
            ids.Add(id);
            totalRecords++;
        }

        /// <summary>
        /// 移除ID
        /// </summary>
        public bool Remove(int id)
        {
            if (!ids.Remove(id))
                return false;
            // Keeps the total from going below zero.
            if (totalRecords > 0)
                totalRecords--;
            return true;
        }

        /// <summary>
        /// 按ID大小排序（ID递增，ID越大越新）
        /// </summary>
        /// <param name="isDescending">是否降序（新的在前）</param>
        public void Sort(bool isDescending)
        {
            // Sorts ascending first, then reverses the list for descending order.
            ids.Sort();
            if (isDescending)
                ids.Reverse();
        }
    }
}

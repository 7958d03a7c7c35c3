/*
 * Holds one page of records plus the paging numbers a caller sets; the record list is never null,
 * because null input falls back to an empty list.
 */
using System;
using System.Collections.Generic;

namespace DalroNia.Common
{
    /// <summary>
    /// 分页数据：当前页的记录及分页信息
    /// </summary>
    [Serializable]
    public class PagingDataSet<T>
    {
        private IList<T> records = new List<T>();

        public PagingDataSet()
        {
        }

        /// <param name="records">当前页的记录</param>
        public PagingDataSet(IEnumerable<T> records)
        {
            if (records != null)
                this.records = new List<T>(records);
        }

        /// <summary>
        /// 当前页的记录
        /// </summary>
        public IList<T> Records
        {
            get { return records; }
            set { records = value ?? new List<T>(); }
        }

        /// <summary>
        /// 总记录数
        /// </summary>
        public int TotalRecords { get; set; }

        /// <summary>
        /// 当前页码（从1开始）
        /// </summary>
        public int PageIndex { get; set; }

        /// <summary>
        /// 每页记录数
        /// </summary>
        public int PageSize { get; set; }
    }
}

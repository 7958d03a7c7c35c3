using System;

namespace DalroNia.Common
{
    /// <summary>
    /// 全文搜索的结果：当前页的记录、分页信息及搜索用时
    /// </summary>
    [Serializable]
    public class SearchResultDataSet<T> : PagingDataSet<T>
    {
        /// <summary>
        /// 搜索用时（秒）
        /// </summary>
        public double SearchDuration { get; set; }
    }
}

using DalroNia.Common;

namespace DalroNia.Application
{
    /// <summary>
    /// 站点标签查询条件
    /// </summary>
    public class SiteTagQuery
    {
        /// <summary>
        /// 排序依据，默认按内容数
        /// </summary>
        public SiteTagsSortBy SortBy = SiteTagsSortBy.ItemCount;

        /// <summary>
        /// 排序方向
        /// </summary>
        public SortOrder SortOrder = SortOrder.Descending;

        /// <summary>
        /// 标签名称前缀
        /// </summary>
        public string TagNameFilter = string.Empty;

        /// <summary>
        /// 是否分页
        /// </summary>
        public bool EnablePaging = true;

        /// <summary>
        /// 每页记录数
        /// </summary>
        public int PageSize = 100;

        /// <summary>
        /// 页码（从1开始）
        /// </summary>
        public int PageIndex = 1;

        /// <summary>
        /// 最大记录数（0 不限）
        /// </summary>
        public int MaxRecords = 0;
    }
}

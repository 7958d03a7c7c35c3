namespace DalroNia.Common
{
    /// <summary>
    /// 推荐内容的查询条件
    /// </summary>
    public class RecommendedItemQuery
    {
        /// <summary>
        /// 应用ID（0 不限）
        /// </summary>
        public int ApplicationID = 0;

        /// <summary>
        /// 推荐类别（0 不限）
        /// </summary>
        public int CommendTypeID = 0;

        /// <summary>
        /// 排序依据（按推荐时间倒序）
        /// </summary>
        public RecommendeItemsSortBy SortBy = RecommendeItemsSortBy.CommendDate;

        /// <summary>
        /// 排序方向
        /// </summary>
        public SortOrder SortOrder = SortOrder.Descending;

        /// <summary>
        /// 是否分页
        /// </summary>
        public bool EnablePaging = true;

        /// <summary>
        /// 每页记录数
        /// </summary>
        public int PageSize = 20;

        /// <summary>
        /// 页码（从1开始）
        /// </summary>
        public int PageIndex = 1;
    }
}

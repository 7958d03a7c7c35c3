namespace DalroNia.Common
{
    /// <summary>
    /// 排序方向
    /// </summary>
    public enum SortOrder
    {
        /// <summary>
        /// 升序
        /// </summary>
        Ascending = 0,

        /// <summary>
        /// 降序
        /// </summary>
        Descending = 1,
        /// <summary>
        /// DESC equals Descending, so both names give the same value.
        /// </summary>
        DESC = 1
    }
}

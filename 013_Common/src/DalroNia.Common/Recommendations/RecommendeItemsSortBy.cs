namespace DalroNia.Common
{
    /// <summary>
    /// 推荐内容的排序依据
    /// </summary>
    public enum RecommendeItemsSortBy
    {
        /// <summary>
        /// 推荐时间
        /// </summary>
        CommendDate = 0,
        DateCreated = 0
    }
}

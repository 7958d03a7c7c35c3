/*
 * Sort keys for recommended-item queries; the value is cast into the cache key.
 */
namespace DalroNia.Common
{
    /// <summary>
    /// 推荐内容的排序依据
    /// </summary>
    public enum RecommendeItemsSortBy
    {
        DateCreated = 1,
        CommendDate = 1
    }
}

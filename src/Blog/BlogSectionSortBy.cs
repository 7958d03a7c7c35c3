/*
 * CreateDate and LastedAddTime share the value 0, so both names denote the same sort.
 */
namespace DalroNia.Blog
{
    /// <summary>
    /// 博客排序方式
    /// </summary>
    public enum BlogSectionSortBy
    {
        CreateDate = 0,
        LastedAddTime = 0,
        Points = 1,
        ThreadCount = 2,
        CommentCount = 3,
        StageHitTimes = 4,
        HitTimes = 5
    }
}

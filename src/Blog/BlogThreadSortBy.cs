/*
 * Lists blog post sort orders. Several names share a value: PostTime equals StickyAndMostRecent
 * and OnlyReply equals TotalReplies.
 */
namespace DalroNia.Blog
{
    /// <summary>
    /// 日志排序方式
    /// </summary>
    public enum BlogThreadSortBy
    {
        StickyAndMostRecent = 0,
        PostTime = 0,
        TotalReplies = 1,
        OnlyReply = 1,
        TotalViews = 2,
        TotalRatings = 3
    }
}

/*
 * Keys of the dictionary returned by BlogDataProvider.GetManageableCounts.
 */
namespace DalroNia.Blog
{
    /// <summary>
    /// 博客中待处理项
    /// </summary>
    public enum BlogManageableCounts
    {
        PendingThreadCount,
        AgainThreadCount,
        PendingCommentCount
    }
}

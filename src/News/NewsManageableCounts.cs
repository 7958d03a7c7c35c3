/*
 * Names three countable items, implicitly numbered 0, 1 and 2.
 */
namespace DalroNia.News
{
    public enum NewsManageableCounts
    {
        PendingThreadCount,
        AgainThreadCount,
        PendingCommentCount
    }
}

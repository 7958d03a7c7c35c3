/*
 * Thread sort orders numbered 1 through 8, so no member is 0.
 */
namespace DalroNia.News
{
    public enum NewThreadsSortBy
    {
        StickyAndPostDate = 1,
        PostDate,
        StickyAndLastRepliedDate,
        LastRepliedDate,
        HitTimes,
        CommentCount,
        StageHitTimes,
        StageCommentCount
    }
}

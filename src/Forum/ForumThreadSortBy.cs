/*
 * Lists the fields that thread lists can be sorted by; SqlForumDataProvider sends each value to
 * its procedures as an int.
 */
namespace DalroNia.Forum
{
    /// <summary>
    /// 主题排序依据
    /// </summary>
    public enum ForumThreadSortBy
    {
        PostDate = 0,

        LastRepliedDate = 1,

        HitTimes = 2,

        ReplyCount = 3,

        StickyDate = 4
    }
}

/*
 * Time ranges for listing threads; each value is the number of days the range spans.
 */
namespace DalroNia.Forum
{
    /// <summary>
    /// 主题的时间范围
    /// </summary>
    public enum ForumDateScopes
    {
        Today = 1,

        LastWeek = 7,

        LastMonth = 30,

        LastYear = 365
    }
}

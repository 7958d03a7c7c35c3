/*
 * Lists the fields that user forum data can be ranked by, each with a fixed numeric value.
 */
namespace DalroNia.Forum
{
    /// <summary>
    /// 用户论坛数据排序依据
    /// </summary>
    public enum ForumUserDataSortBy
    {
        ThreadCount = 0,

        PostCount = 1,

        ExperiencePoints = 2
    }
}

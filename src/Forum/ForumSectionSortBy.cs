/*
 * Lists the fields that section lists can be sorted by, each with a fixed numeric value.
 */
namespace DalroNia.Forum
{
    /// <summary>
    /// 版块排序依据
    /// </summary>
    public enum ForumSectionSortBy
    {
        DisplayOrder = 0,

        SectionName = 1,

        DateCreated = 2
    }
}

/*
 * Values for a section's thread category status: disabled, enabled or force-enabled.
 */
namespace DalroNia.Forum
{
    /// <summary>
    /// 版块的主题分类状态
    /// </summary>
    public enum ThreadCategoryStatuses
    {
        Disabled = 0,

        Enabled = 1,

        ForceEnabled = 2
    }
}

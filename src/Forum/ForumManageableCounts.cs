/*
 * Kinds of forum items awaiting audit that are counted for management.
 */
namespace DalroNia.Forum
{
    /// <summary>
    /// 论坛需要管理的数量
    /// </summary>
    public enum ForumManageableCounts
    {
        WaitingAuditThreads = 0,

        WaitingAuditPosts = 1
    }
}

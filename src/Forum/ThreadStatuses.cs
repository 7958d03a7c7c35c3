/*
 * Values for a thread's status; NotSet (0) is the default value.
 */
namespace DalroNia.Forum
{
    /// <summary>
    /// 主题状态
    /// </summary>
    public enum ThreadStatuses
    {
        NotSet = 0,

        Open = 1,

        Closed = 2,

        Resolved = 3
    }
}

using DalroNia.Common;

namespace DalroNia.Forum
{
    /// <summary>
    /// 论坛版块事件
    /// </summary>
    public delegate void ForumSectionEventHandler(ForumSection section, GlobalEventArgs e);

    /// <summary>
    /// 论坛主题事件
    /// </summary>
    public delegate void ForumThreadEventHandler(ForumThread thread, GlobalEventArgs e);

    /// <summary>
    /// 论坛贴子事件
    /// </summary>
    public delegate void ForumPostEventHandler(ForumPost post, GlobalEventArgs e);

    /// <summary>
    /// 论坛贴子引起的积分变化事件
    /// </summary>
    public delegate void ForumPostPointEventHandler(ForumPost post, GlobalEventArgs e, UserPointDirection userPointDirection);
}

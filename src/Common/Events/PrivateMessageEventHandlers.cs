namespace DalroNia.Common
{
    /// <summary>
    /// 私信事件
    /// </summary>
    public delegate void PrivateMessageEventHandler(PrivateMessage pm, PrivateMessagePost post, GlobalEventArgs e);

    /// <summary>
    /// 邀请事件
    /// </summary>
    public delegate void InvitationEventHandler(Invitation invitation, GlobalEventArgs e);
}

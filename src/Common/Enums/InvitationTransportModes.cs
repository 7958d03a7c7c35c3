namespace DalroNia.Common
{
    /// <summary>
    /// 邀请的发送方式
    /// </summary>
    public enum InvitationTransportModes
    {
        /// <summary>
        /// 站内消息
        /// </summary>
        Message = 0
    }
}

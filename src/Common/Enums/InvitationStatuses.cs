namespace DalroNia.Common
{
    /// <summary>
    /// 邀请的状态
    /// </summary>
    public enum InvitationStatuses
    {
        /// <summary>
        /// 未处理
        /// </summary>
        Unhandled = 0,

        /// <summary>
        /// 已接受
        /// </summary>
        Accepted = 1
    }
}

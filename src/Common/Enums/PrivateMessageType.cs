namespace DalroNia.Common
{
    /// <summary>
    /// 私信类型（名称不同而含义相同者取同一值）
    /// </summary>
    public enum PrivateMessageType
    {
        /// <summary>
        /// 发件人的私信（发件箱）
        /// </summary>
        Sender = 1,

        /// <summary>
        /// 收件人的私信（收件箱）
        /// </summary>
        Receiver = 2,

        /// <summary>
        /// 系统通知（直接投递到收件箱）
        /// </summary>
        System = 3,
        /// <summary>
        /// Notification and NotificationToInbox equal System (3), so all three name the same
        /// message type.
        /// </summary>
        Notification = 3,
        NotificationToInbox = 3
    }
}

namespace DalroNia.Common
{
    /// <summary>
    /// 消息的发送方式
    /// </summary>
    public enum TransportModes
    {
        /// <summary>
        /// 私信
        /// </summary>
        PrivateMessage = 0,

        /// <summary>
        /// 电子邮件
        /// </summary>
        Email = 1
    }
}

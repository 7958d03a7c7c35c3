using System;

namespace DalroNia.Common
{
    /// <summary>
    /// 发件箱中的一条私信
    /// </summary>
    [Serializable]
    public class PrivateMessageOutboxItem
    {
        /// <summary>
        /// 私信ID
        /// </summary>
        public int ThreadID { get; set; }

        /// <summary>
        /// 收件人UserID
        /// </summary>
        public int ReceiverUserID { get; set; }

        /// <summary>
        /// 收件人
        /// </summary>
        public string Receiver { get; set; }

        /// <summary>
        /// 标题
        /// </summary>
        public string Subject { get; set; }

        /// <summary>
        /// 最后回复时间
        /// </summary>
        public DateTime LastModified { get; set; }
    }
}

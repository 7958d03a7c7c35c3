using System;

namespace DalroNia.Common
{
    /// <summary>
    /// 收件箱中的一条私信
    /// </summary>
    [Serializable]
    public class PrivateMessageInboxItem
    {
        /// <summary>
        /// 私信ID
        /// </summary>
        public int ThreadID { get; set; }

        /// <summary>
        /// 发件人UserID
        /// </summary>
        public int SenderUserID { get; set; }

        /// <summary>
        /// 发件人
        /// </summary>
        public string Sender { get; set; }

        /// <summary>
        /// 标题
        /// </summary>
        public string Subject { get; set; }

        /// <summary>
        /// 是否已读
        /// </summary>
        public bool IsRead { get; set; }

        /// <summary>
        /// 最后回复时间
        /// </summary>
        public DateTime LastModified { get; set; }
    }
}

using System;
using System.Collections.Generic;

namespace DalroNia.Common
{
    /// <summary>
    /// 私信（一个会话：首条消息及其回复）
    /// </summary>
    [Serializable]
    public class PrivateMessage
    {
        /// <summary>
        /// Created with the instance and exposed read-only, so Posts is never null and callers add
        /// to it rather than replace it.
        /// </summary>
        private List<PrivateMessagePost> posts = new List<PrivateMessagePost>();

        /// <summary>
        /// 私信ID
        /// </summary>
        public int ThreadID { get; set; }

        /// <summary>
        /// 首条消息的回复ID
        /// </summary>
        public int PostID { get; set; }

        /// <summary>
        /// 发件人UserID（-102为客服，-101为系统）
        /// </summary>
        public int SenderUserID { get; set; }

        /// <summary>
        /// 发件人
        /// </summary>
        public string Sender { get; set; }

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
        /// 内容
        /// </summary>
        public string Body { get; set; }

        /// <summary>
        /// 私信类型
        /// </summary>
        public PrivateMessageType MessageType { get; set; }

        /// <summary>
        /// 是否锁定（不可回复）
        /// </summary>
        public bool IsLocked { get; set; }

        /// <summary>
        /// 发送时间
        /// </summary>
        public DateTime CreateDate { get; set; }

        /// <summary>
        /// 回复（不含首条消息）
        /// </summary>
        public List<PrivateMessagePost> Posts
        {
            // Holds replies only. The first message's post is identified by PostID, which
            // SqlMessageDataProvider sets from the post whose ParentPostID is 0.
            get { return posts; }
        }
    }
}

/*
 * Thin service over the message data provider for private messages. Sending stores a new thread
 * and then raises the new-message event with a post built from the message. Replying stores a post
 * addressed to the other party and then raises the reply event. The other calls pass queries, read
 * flags and deletions straight to the provider. Both write paths store first and raise the event
 * second, so event handlers see the IDs the database assigned.
 */
namespace DalroNia.Common
{
    /// <summary>
    /// 私信：发送、回复、收件箱与发件箱
    /// </summary>
    public static class PrivateMessages
    {
        /// <summary>
        /// 发送私信：放入收件人的收件箱和发件人的发件箱，引发 NewPrivateMessage 事件
        /// </summary>
        public static void SendMessage(PrivateMessage message)
        {
            // A blank sender name is filled in from the sender's user record. When no user is
            // found, the fixed label "客服" is used instead.
            if (string.IsNullOrEmpty(message.Sender))
            {
                User sender = Users.GetUser(message.SenderUserID);
                message.Sender = sender != null ? sender.DisplayName : "客服";
            }
            // This must run before the post is built. The provider writes the new ThreadID and
            // PostID back onto the message, and the post copies them from there.
            MessageDataProvider.Instance().CreatePrivateMessage(message);
            PrivateMessagePost post = new PrivateMessagePost { PostID = message.PostID, ThreadID = message.ThreadID, UserID = message.SenderUserID, Author = message.Sender, Subject = message.Subject, Body = message.Body };
            ServiceEventManager.Instance().ExecuteNewPrivateMessage(message, post);
        }

        /// <summary>
        /// 回复私信：对方的收件箱中标为未读，引发 ReplyPrivateMessage 事件
        /// </summary>
        public static void ReplyMessage(PrivateMessagePost post, PrivateMessage message)
        {
            // The receiver is whichever party did not write the post. If the author is the
            // original sender, the reply goes to the original receiver; otherwise it goes back to
            // the sender. Example: sender 7 and receiver 9, with a post by 9, gives receiver 7.
            int receiverUserID = post.UserID == message.SenderUserID ? message.ReceiverUserID : message.SenderUserID;
            MessageDataProvider.Instance().CreatePrivateMessagePost(post, receiverUserID);
            ServiceEventManager.Instance().ExecuteReplyPrivateMessage(message, post);
        }

        /// <summary>
        /// 获取私信及其回复，不存在时返回null
        /// </summary>
        public static PrivateMessage GetPrivateMessage(int threadID, bool isCacheable)
        {
            return MessageDataProvider.Instance().GetPrivateMessage(threadID);
        }

        /// <summary>
        /// 收件箱
        /// </summary>
        public static PagingDataSet<PrivateMessageInboxItem> GetPrivateMessagesFromInbox(PrivateMessageInboxItemQuery query)
        {
            return MessageDataProvider.Instance().GetPrivateMessagesFromInbox(query);
        }

        /// <summary>
        /// 发件箱
        /// </summary>
        public static PagingDataSet<PrivateMessageOutboxItem> GetPrivateMessagesFromOutbox(PrivateMessageOutboxItemQuery query)
        {
            return MessageDataProvider.Instance().GetPrivateMessagesFromOutbox(query);
        }

        /// <summary>
        /// 收件箱中未读私信数
        /// </summary>
        public static int GetNoReadCount(int userID)
        {
            return MessageDataProvider.Instance().GetNoReadCount(userID);
        }

        /// <summary>
        /// 设置收件箱中私信的已读/未读
        /// </summary>
        public static void SetReadFlag(int userID, int threadID, bool isRead)
        {
            MessageDataProvider.Instance().SetReadFlag(userID, threadID, isRead);
        }

        /// <summary>
        /// 从收件箱删除
        /// </summary>
        public static void DeletePrivateMessageFromInbox(int userID, int threadID)
        {
            MessageDataProvider.Instance().DeletePrivateMessageFromBox(userID, threadID, true);
        }

        /// <summary>
        /// 从发件箱删除
        /// </summary>
        public static void DeletePrivateMessageFromOutbox(int userID, int threadID)
        {
            MessageDataProvider.Instance().DeletePrivateMessageFromBox(userID, threadID, false);
        }
    }
}

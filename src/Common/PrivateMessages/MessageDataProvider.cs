/*
 * Abstract data source for private messages, reports and the outgoing mail queue. Callers reach
 * the configured subclass through Instance, which creates it on first use under a lock. Every
 * operation is left to that subclass.
 */
using System.Net.Mail;

using DalroNia.Configuration;

namespace DalroNia.Common
{
    /// <summary>
    /// 私信、举报与邮件队列的数据提供者
    /// </summary>
    public abstract class MessageDataProvider
    {
        /// <summary>
        /// PRIBENIX.config 中的提供者名称
        /// </summary>
        public static readonly string MessageDataProviderName = "MessageDataProvider";

        private static MessageDataProvider _defaultInstance = null;
        private static readonly object sync = new object();

        /// <summary>
        /// 获取配置的实例
        /// </summary>
        public static MessageDataProvider Instance()
        {
            // The check outside the lock skips locking once the instance exists; the second check
            // inside the lock stops two threads from both creating it.
            if (_defaultInstance == null)
            {
                lock (sync)
                {
                    if (_defaultInstance == null)
                        _defaultInstance = DataProviders.CreateInstance(PRIBENIXConfig.Instance().Providers[MessageDataProviderName]) as MessageDataProvider;
                }
            }
            return _defaultInstance;
        }

        #region 私信

        /// <summary>
        /// 创建私信（设置其 ThreadID 与 PostID）
        /// </summary>
        public abstract void CreatePrivateMessage(PrivateMessage message);

        /// <summary>
        /// 创建回复，放入 receiverUserID 的收件箱并标为未读
        /// </summary>
        public abstract void CreatePrivateMessagePost(PrivateMessagePost post, int receiverUserID);

        public abstract PrivateMessage GetPrivateMessage(int threadID);

        public abstract PagingDataSet<PrivateMessageInboxItem> GetPrivateMessagesFromInbox(PrivateMessageInboxItemQuery query);

        public abstract PagingDataSet<PrivateMessageOutboxItem> GetPrivateMessagesFromOutbox(PrivateMessageOutboxItemQuery query);

        public abstract int GetNoReadCount(int userID);

        public abstract void SetReadFlag(int userID, int threadID, bool isRead);

        public abstract void DeletePrivateMessageFromBox(int userID, int threadID, bool isInbox);

        #endregion

        #region 举报

        public abstract PagingDataSet<ImpeachReport> GetImpeachReports(bool? completedFirst, int pageSize, int pageIndex);

        public abstract void DeleteImpeachReport(int reportID);

        public abstract void UpdateImpeachReportStatus(int reportID, bool isCompleted);

        #endregion

        #region 邮件队列

        public abstract void EnqueueEmail(MailMessage message);

        #endregion
    }
}

/*
 * A single shared instance that stores notices: ProcessNotice passes each valid record to
 * ServiceDataProvider to be created.
 */
namespace DalroNia.Common
{
    /// <summary>
    /// 提醒处理：把各应用产生的提醒记录保存给接收者
    /// </summary>
    public class NoticeProcessorFactory
    {
        private static readonly NoticeProcessorFactory _instance = new NoticeProcessorFactory();

        /// <summary>
        /// The private constructor leaves Instance as the only way to reach the object.
        /// </summary>
        private NoticeProcessorFactory()
        {
        }

        /// <summary>
        /// 获取实例
        /// </summary>
        public static NoticeProcessorFactory Instance()
        {
            return _instance;
        }

        /// <summary>
        /// 处理一条提醒：保存到接收者的提醒中
        /// </summary>
        public void ProcessNotice(NoticeRecord record)
        {
            // Null records and records with a UserID of zero or less are ignored without error, so
            // no notice is stored without a receiver.
            if (record == null || record.UserID <= 0)
                return;
            ServiceDataProvider.Instance().CreateNoticeRecord(record);
        }
    }
}

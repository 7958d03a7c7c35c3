/*
 * Hands a MailMessage to MessageDataProvider to queue; nothing is sent here.
 */
using System.Net.Mail;

namespace DalroNia.Common
{
    /// <summary>
    /// 邮件队列：待发的邮件存入数据库的发送队列
    /// </summary>
    public static class Emails
    {
        /// <summary>
        /// 邮件加入发送队列
        /// </summary>
        public static void EnqueuEmail(MailMessage message)
        {
            MessageDataProvider.Instance().EnqueueEmail(message);
        }
    }
}

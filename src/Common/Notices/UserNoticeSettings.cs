/*
 * Holds one user's notice channels per item key in two parallel dictionaries; SetNoticeItem always
 * writes both, and the two readers use opposite defaults for keys that were never set.
 */
using System;
using System.Collections.Generic;

namespace DalroNia.Common
{
    /// <summary>
    /// 用户的提醒设置：各提醒项是否以电子邮件、私信提醒。没有设置的提醒项以私信提醒、不发邮件
    /// </summary>
    [Serializable]
    public class UserNoticeSettings
    {
        private Dictionary<string, bool> useEmail = new Dictionary<string, bool>();
        private Dictionary<string, bool> usePrivateMessage = new Dictionary<string, bool>();

        /// <summary>
        /// 用户ID
        /// </summary>
        public int UserID { get; set; }

        /// <summary>
        /// 设置某提醒项的提醒方式
        /// </summary>
        public void SetNoticeItem(string itemKey, bool isUseEmail, bool isUsePrivateMessage)
        {
            useEmail[itemKey] = isUseEmail;
            usePrivateMessage[itemKey] = isUsePrivateMessage;
        }

        /// <summary>
        /// 该提醒项是否以电子邮件提醒
        /// </summary>
        public bool IsAllowedNoticeUseEmail(string itemKey)
        {
            bool value;
            // An unset key yields false, so email must be switched on item by item.
            return useEmail.TryGetValue(itemKey, out value) && value;
        }

        /// <summary>
        /// 该提醒项是否以私信提醒
        /// </summary>
        public bool IsAllowedNoticeUsePrivateMessage(string itemKey)
        {
            bool value;
            // An unset key yields true; a fresh instance therefore allows private messages for
            // every key but email for none.
            return !usePrivateMessage.TryGetValue(itemKey, out value) || value;
        }
    }
}

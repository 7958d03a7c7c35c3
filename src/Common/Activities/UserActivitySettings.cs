/*
 * Holds the keys of the activity items a user has chosen not to send to friends; any key not in
 * that list is allowed.
 */
using System;
using System.Collections.Generic;

namespace DalroNia.Common
{
    /// <summary>
    /// 用户对动态的设置：哪些动态项不发给好友
    /// </summary>
    [Serializable]
    public class UserActivitySettings
    {
        private List<string> itemKeysOfNotSending = new List<string>();

        /// <summary>
        /// 用户ID
        /// </summary>
        public int UserID { get; set; }

        /// <summary>
        /// 不发给好友的动态项标识
        /// </summary>
        public List<string> ItemKeysOfNotSending
        {
            get { return itemKeysOfNotSending; }
        }

        /// <summary>
        /// 该动态项是否允许发给好友
        /// </summary>
        public bool IsAllowedInActivityItemsOfSending(string itemKey)
        {
            // Matching is exact and case-sensitive, and an empty list allows every key.
            return !itemKeysOfNotSending.Contains(itemKey);
        }
    }
}

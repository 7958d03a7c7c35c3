using System;

namespace DalroNia.Common
{
    /// <summary>
    /// 提醒项（如“新私信”），由数据库中的提醒项表定义
    /// </summary>
    [Serializable]
    public class NoticeItem
    {
        /// <summary>
        /// 提醒项ID
        /// </summary>
        public int ItemID { get; set; }

        /// <summary>
        /// 提醒项标识（NoticeItemKeys）
        /// </summary>
        public string ItemKey { get; set; }
    }
}

using System;

namespace DalroNia.Common
{
    /// <summary>
    /// 发给用户的一条提醒
    /// </summary>
    [Serializable]
    public class NoticeRecord
    {
        /// <summary>
        /// 所属应用
        /// </summary>
        public int ApplicationID { get; set; }

        /// <summary>
        /// 提醒项ID
        /// </summary>
        public int NoticeItemID { get; set; }

        /// <summary>
        /// 提醒项标识
        /// </summary>
        public string NoticeItemKey { get; set; }

        /// <summary>
        /// 接收者UserID
        /// </summary>
        public int UserID { get; set; }

        /// <summary>
        /// 接收者
        /// </summary>
        public string Receiver { get; set; }

        /// <summary>
        /// 主角（引发提醒的用户）UserID
        /// </summary>
        public int LeadingActorUserID { get; set; }

        /// <summary>
        /// 主角名称
        /// </summary>
        public string LeadingActor { get; set; }

        /// <summary>
        /// 主角链接
        /// </summary>
        public string LeadingActorUrl { get; set; }

        /// <summary>
        /// 相关内容ID
        /// </summary>
        public int RelativeItemID { get; set; }

        /// <summary>
        /// 相关内容名称
        /// </summary>
        public string RelativeItemName { get; set; }

        /// <summary>
        /// 相关内容链接
        /// </summary>
        public string RelativeItemUrl { get; set; }

        /// <summary>
        /// 标题
        /// </summary>
        public string Subject { get; set; }

        /// <summary>
        /// 内容
        /// </summary>
        public string Body { get; set; }

        /// <summary>
        /// 处理提醒的链接
        /// </summary>
        public string ProcessUrl { get; set; }
    }
}

using System;

namespace DalroNia.Common
{
    /// <summary>
    /// 好友动态：发给主角的各个好友
    /// </summary>
    [Serializable]
    public class FriendActivity
    {
        /// <summary>
        /// 所属应用
        /// </summary>
        public int ApplicationID { get; set; }

        /// <summary>
        /// 动态项ID
        /// </summary>
        public int ActivityItemID { get; set; }

        /// <summary>
        /// 主角UserID
        /// </summary>
        public int LeadingActorUserID { get; set; }

        /// <summary>
        /// 主角名称
        /// </summary>
        public string LeadingActor { get; set; }

        /// <summary>
        /// 相关内容ID
        /// </summary>
        public int RelativeItemID { get; set; }

        /// <summary>
        /// 相关内容名称
        /// </summary>
        public string RelativeItemName { get; set; }

        /// <summary>
        /// 标题
        /// </summary>
        public string Subject { get; set; }

        /// <summary>
        /// 内容
        /// </summary>
        public string Body { get; set; }

        /// <summary>
        /// 是否公开
        /// </summary>
        public bool IsPublic { get; set; }
    }
}

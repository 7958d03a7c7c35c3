using System;

namespace DalroNia.Club
{
    /// <summary>
    /// 群组动态：群组里发生了什么（发给群组的各成员）
    /// </summary>
    [Serializable]
    public class ClubActivity
    {
        /// <summary>
        /// 动态ID（创建后赋值）
        /// </summary>
        public int ActivityID { get; set; }

        /// <summary>
        /// 所属应用
        /// </summary>
        public int ApplicationID { get; set; }

        /// <summary>
        /// 群组ID
        /// </summary>
        public int ClubID { get; set; }

        /// <summary>
        /// 主角UserID
        /// </summary>
        public int LeadingActorUserID { get; set; }

        /// <summary>
        /// 主角名称
        /// </summary>
        public string LeadingActor { get; set; }

        /// <summary>
        /// 标题
        /// </summary>
        public string Subject { get; set; }

        /// <summary>
        /// 内容
        /// </summary>
        public string Body { get; set; }

        /// <summary>
        /// 相关内容ID
        /// </summary>
        public int RelativeItemID { get; set; }

        /// <summary>
        /// 相关内容名称
        /// </summary>
        public string RelativeItemName { get; set; }
    }
}

using System;

namespace DalroNia.Common
{
    /// <summary>
    /// 邀请（邀请好友注册）
    /// </summary>
    [Serializable]
    public class Invitation
    {
        /// <summary>
        /// 邀请人UserID
        /// </summary>
        public int SenderUserID { get; set; }

        /// <summary>
        /// 被邀请人
        /// </summary>
        public string Receiver { get; set; }

        /// <summary>
        /// 邀请状态
        /// </summary>
        public InvitationStatuses Status { get; set; }

        /// <summary>
        /// 邀请人
        /// </summary>
        public string Sender { get; set; }

        /// <summary>
        /// 被邀请人UserID
        /// </summary>
        public int ReceiverUserID { get; set; }

        /// <summary>
        /// 邀请内容
        /// </summary>
        public string Body { get; set; }

        /// <summary>
        /// 邀请加入的对象（如群组）ID
        /// </summary>
        public int RelativeItemID { get; set; }

        /// <summary>
        /// 邀请加入的对象名称
        /// </summary>
        public string RelativeItemName { get; set; }

        /// <summary>
        /// 邀请时间
        /// </summary>
        public DateTime DateCreated { get; set; }
    }
}

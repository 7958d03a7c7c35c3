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
    }
}

namespace DalroNia.Common
{
    /// <summary>
    /// 好友关系链：从某用户出发，经由好友（及好友的好友……）可以到达的用户
    /// </summary>
    public class FriendConnectPath
    {
        /// <summary>
        /// 关系链终点的用户ID
        /// </summary>
        public int ToUserID { get; set; }
    }
}

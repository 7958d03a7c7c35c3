namespace DalroNia.Common
{
    /// <summary>
    /// 群发消息的接收人类型
    /// </summary>
    public enum ReceiversTypes
    {
        /// <summary>
        /// 全部用户
        /// </summary>
        AllUsers = 0,

        /// <summary>
        /// 某一角色的用户
        /// </summary>
        UserRole = 1,

        /// <summary>
        /// 某一等级范围的用户
        /// </summary>
        UserRank = 2
    }
}

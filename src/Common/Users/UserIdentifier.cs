using System;

namespace DalroNia.Common
{
    /// <summary>
    /// 用户的标识与称呼（用于@提及等只需姓名的场合）
    /// </summary>
    [Serializable]
    public class UserIdentifier
    {
        /// <summary>
        /// 用户ID
        /// </summary>
        public int UserID { get; set; }

        /// <summary>
        /// 用户名
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// 真实姓名
        /// </summary>
        public string CommonName { get; set; }

        /// <summary>
        /// 昵称
        /// </summary>
        public string NickName { get; set; }
    }
}

using System;

namespace DalroNia.Common
{
    /// <summary>
    /// 用户角色
    /// </summary>
    [Serializable]
    public class Role
    {
        /// <summary>
        /// 角色ID
        /// </summary>
        public int RoleID { get; set; }

        /// <summary>
        /// 所属应用
        /// </summary>
        public int ApplicationID { get; set; }

        /// <summary>
        /// 角色名
        /// </summary>
        public string RoleName { get; set; }

        /// <summary>
        /// 显示名称
        /// </summary>
        public string FriendlyRoleName { get; set; }

        /// <summary>
        /// 说明
        /// </summary>
        public string Description { get; set; }
    }
}

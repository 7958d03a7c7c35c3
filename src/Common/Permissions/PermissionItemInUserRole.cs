using System;

namespace DalroNia.Common
{
    /// <summary>
    /// 角色在某应用中的一项权限
    /// </summary>
    [Serializable]
    public class PermissionItemInUserRole
    {
        /// <summary>
        /// 权限项目标识
        /// </summary>
        public string ItemKey { get; set; }

        /// <summary>
        /// 许可类型
        /// </summary>
        public AllowTypes AllowType { get; set; }
    }
}

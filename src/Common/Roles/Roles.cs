/*
 * Fetches roles from the user data provider on every call, either for one application or by name
 * across the list GetRoles(-1) returns.
 */
using System.Collections.Generic;

namespace DalroNia.Common
{
    /// <summary>
    /// 用户角色
    /// </summary>
    public static class Roles
    {
        /// <summary>
        /// 应用的角色
        /// </summary>
        public static List<Role> GetRolesByApplicationID(int applicationID, bool isCacheable)
        {
            return UserDataProvider.Instance().GetRoles(applicationID);
        }

        /// <summary>
        /// 按角色名获取角色，不存在时返回null
        /// </summary>
        public static Role GetRole(string roleName, bool isCacheable)
        {
            // The name match ignores case, so "admin" finds "Admin". The first matching role in
            // the list wins.
            return UserDataProvider.Instance().GetRoles(-1).Find(delegate(Role role) { return string.Equals(role.RoleName, roleName, System.StringComparison.OrdinalIgnoreCase); });
        }
    }
}

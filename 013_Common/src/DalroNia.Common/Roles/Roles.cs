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
    }
}

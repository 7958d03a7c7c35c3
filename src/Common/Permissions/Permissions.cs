/*
 * Works out a user's permissions in an application by merging the permission collections of every
 * role the user falls under. ResolveUserPermission picks the roles, and MergeRole resolves each
 * role name and merges its collection. GetPermissionItemRolesInUserRole reads a role's items
 * through the stored procedure once per role and application, then serves them from
 * CacheRepository.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using DalroNia.Caching;
using DalroNia.Configuration;

namespace DalroNia.Common
{
    /// <summary>
    /// 角色的权限（pribenix_PermissionItemsInUserRoles）
    /// </summary>
    public static class Permissions
    {
        /// <summary>
        /// 用户在应用中的权限：所属各角色（匿名用户为 Anonymous，注册用户另有 RegisteredUsers）的权限合并
        /// </summary>
        public static PermissionCollection ResolveUserPermission(User user, int applicationID)
        {
            PermissionCollection permissions = new PermissionCollection();
            // A null user counts as anonymous and gets only the Anonymous role.
            if (user == null)
            {
                MergeRole(permissions, UserRoleNames.Instance().Anonymous(), applicationID);
                return permissions;
            }

            // Every non-null user gets RegisteredUsers first; because Merge keeps the strongest
            // value, merging the user's own roles after it gives the same result in any order.
            MergeRole(permissions, UserRoleNames.Instance().RegisteredUsers(), applicationID);
            if (user.RoleNames != null)
            {
                foreach (string roleName in user.RoleNames)
                    MergeRole(permissions, roleName, applicationID);
            }
            return permissions;
        }

        private static void MergeRole(PermissionCollection permissions, string roleName, int applicationID)
        {
            Role role = Roles.GetRole(roleName, true);
            // A role name that resolves to no role is skipped.
            if (role != null)
                permissions.Merge(GetPermissionItemRolesInUserRole(role.RoleID, applicationID));
        }

        /// <summary>
        /// 角色在应用中的权限
        /// </summary>
        public static PermissionCollection GetPermissionItemRolesInUserRole(int roleID, int applicationID)
        {
            // Example: role 3 in application 12 uses the key "PermissionItemsInUserRole:3-12".
            string cacheKey = string.Format("PermissionItemsInUserRole:{0}-{1}", roleID, applicationID);
            PermissionCollection permissions = CacheRepository.Get(cacheKey, false) as PermissionCollection;
            if (permissions == null)
            {
                permissions = new PermissionCollection();
                using (SqlConnection connection = new SqlConnection(PRIBENIXConfig.Instance().GetConnectionString("writableConnection")))
                {
                    SqlCommand command = new SqlCommand("dbo.pribenix_PermissionItemsInUserRole_Get", connection);
                    command.CommandType = CommandType.StoredProcedure;
                    command.Parameters.Add("@RoleID", SqlDbType.Int).Value = roleID;
                    command.Parameters.Add("@ApplicationID", SqlDbType.Int).Value = applicationID;
                    connection.Open();
                    // CloseConnection ties closing the connection to disposing the reader.
                    using (SqlDataReader dr = command.ExecuteReader(CommandBehavior.CloseConnection))
                    {
                        while (dr.Read())
                        {
                            string itemKey = Convert.ToString(dr["ItemKey"]);
                            permissions[itemKey] = new PermissionItemInUserRole { ItemKey = itemKey, AllowType = (AllowTypes)Convert.ToInt32(dr["AllowType"]) };
                        }
                    }
                }
                // An empty result is cached too, so a role with no items is not queried again
                // while the entry lasts.
                CacheRepository.Add(cacheKey, permissions, CachingExpirationTypes.RelativelyStable);
            }
            // Returns a copy, so callers that merge into or edit the result never change the
            // cached collection.
            return permissions.Clone();
        }
    }
}

/*
 * Maps permission keys to allow types, comparing keys without regard to case. Merge combines the
 * collections of several roles, and Validate then answers for each key. Clone and Merge copy items
 * instead of sharing them, so a merged result can be changed without touching its sources.
 */
using System;
using System.Collections.Generic;

namespace DalroNia.Common
{
    /// <summary>
    /// 权限集合（权限项目标识 → 许可）
    /// </summary>
    [Serializable]
    public class PermissionCollection : Dictionary<string, PermissionItemInUserRole>
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public PermissionCollection()
            : base(StringComparer.OrdinalIgnoreCase)
        {
        }

        /// <summary>
        /// 复制一份权限集合
        /// </summary>
        public PermissionCollection Clone()
        {
            PermissionCollection permissions = new PermissionCollection();
            // Entries are re-keyed by their ItemKey, not by their dictionary key.
            foreach (PermissionItemInUserRole item in Values)
                permissions[item.ItemKey] = new PermissionItemInUserRole { ItemKey = item.ItemKey, AllowType = item.AllowType };
            return permissions;
        }

        /// <summary>
        /// 合并另一权限集合：拒绝优先，其次允许
        /// </summary>
        public void Merge(PermissionCollection permissions)
        {
            if (permissions == null)
                return;
            foreach (PermissionItemInUserRole item in permissions.Values)
            {
                PermissionItemInUserRole current;
                // For the three defined values this keeps the strongest, Denied over Allowed over
                // NotSet, so the result does not depend on merge order; for example, Denied
                // followed by Allowed stays Denied.
                if (!TryGetValue(item.ItemKey, out current) || current == null)
                    this[item.ItemKey] = new PermissionItemInUserRole { ItemKey = item.ItemKey, AllowType = item.AllowType };
                else if (item.AllowType == AllowTypes.Denied || (item.AllowType == AllowTypes.Allowed && current.AllowType == AllowTypes.NotSet))
                    current.AllowType = item.AllowType;
            }
        }

        /// <summary>
        /// 是否允许某项权限
        /// </summary>
        public bool Validate(string permissionItemKey)
        {
            PermissionItemInUserRole item;
            // A missing key, a null entry, NotSet and Denied all give false.
            return TryGetValue(permissionItemKey, out item) && item != null && item.AllowType == AllowTypes.Allowed;
        }
    }
}

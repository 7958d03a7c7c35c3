using DalroNia.Configuration;

namespace DalroNia.Club
{
    /// <summary>
    /// 圈子的权限项目标识
    /// </summary>
    public static class PermissionItemKeysExtensions
    {
        /// <summary>
        /// 浏览圈子
        /// </summary>
        public static string ViewClub(this PermissionItemKeys permissionItemKeys)
        {
            return "ViewClub";
        }

        /// <summary>
        /// 管理圈子中推荐的内容
        /// </summary>
        public static string ManageCommendedItemOfClub(this PermissionItemKeys permissionItemKeys)
        {
            return "ManageCommendedItemOfClub";
        }
    }
}

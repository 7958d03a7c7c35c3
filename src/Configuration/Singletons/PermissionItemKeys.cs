/*
 * Returns permission item key strings through one shared instance. Each method returns a literal
 * matching its own name, for example ViewClub() returns "ViewClub". The same text therefore
 * reaches every caller.
 */
namespace DalroNia.Configuration
{
    /// <summary>
    /// 权限项目标识（各应用通过扩展方法添加）
    /// </summary>
    public class PermissionItemKeys
    {
        private static readonly PermissionItemKeys _instance = new PermissionItemKeys();

        private PermissionItemKeys()
        {
        }

        public static PermissionItemKeys Instance()
        {
            return _instance;
        }

        /// <summary>
        /// 浏览群组
        /// </summary>
        public string ViewClub()
        {
            return "ViewClub";
        }

        /// <summary>
        /// 管理推荐到群组的内容
        /// </summary>
        public string ManageCommendedItemOfClub()
        {
            return "ManageCommendedItemOfClub";
        }
    }
}

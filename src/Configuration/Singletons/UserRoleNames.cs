/*
 * Returns role name strings through one shared instance. Each method returns a literal equal to
 * its name: "Anonymous", "RegisteredUsers" and "Owner".
 */
namespace DalroNia.Configuration
{
    /// <summary>
    /// 角色名称（各应用通过扩展方法添加自己的角色）
    /// </summary>
    public class UserRoleNames
    {
        private static readonly UserRoleNames _instance = new UserRoleNames();

        private UserRoleNames()
        {
        }

        public static UserRoleNames Instance()
        {
            return _instance;
        }

        /// <summary>
        /// 匿名用户
        /// </summary>
        public string Anonymous()
        {
            return "Anonymous";
        }

        /// <summary>
        /// 注册用户
        /// </summary>
        public string RegisteredUsers()
        {
            return "RegisteredUsers";
        }

        /// <summary>
        /// 内容的拥有者（如活动的发起人）
        /// </summary>
        public string Owner()
        {
            // "Owner" is a role text like the other two. This class holds no logic for deciding
            // who the owner is.
            return "Owner";
        }
    }
}

/*
 * Returns user point item key strings through one shared instance. InviteFriend() returns the same
 * literal as NoticeItemKeys.InviteFriend().
 */
namespace DalroNia.Configuration
{
    /// <summary>
    /// 积分项目标识（各应用通过扩展方法添加）
    /// </summary>
    public class UserPointItemKeys
    {
        private static readonly UserPointItemKeys _instance = new UserPointItemKeys();

        private UserPointItemKeys()
        {
        }

        public static UserPointItemKeys Instance()
        {
            return _instance;
        }

        /// <summary>
        /// 邀请好友
        /// </summary>
        public string InviteFriend()
        {
            return "InviteFriend";
        }
    }
}

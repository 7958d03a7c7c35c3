/*
 * Returns notice item key strings through one shared instance. Each method returns a literal
 * identical to its method name.
 */
namespace DalroNia.Configuration
{
    /// <summary>
    /// 通知项目标识（各应用通过扩展方法添加）
    /// </summary>
    public class NoticeItemKeys
    {
        private static readonly NoticeItemKeys _instance = new NoticeItemKeys();

        private NoticeItemKeys()
        {
        }

        public static NoticeItemKeys Instance()
        {
            return _instance;
        }

        /// <summary>
        /// 新私信
        /// </summary>
        public string NewPrivateMessage()
        {
            return "NewPrivateMessage";
        }

        /// <summary>
        /// 新留言
        /// </summary>
        public string NewGuestBookPost()
        {
            return "NewGuestBookPost";
        }

        /// <summary>
        /// 邀请好友
        /// </summary>
        public string InviteFriend()
        {
            // This returns the same text as UserPointItemKeys.InviteFriend(), so the string alone
            // does not show which kind of key it is.
            return "InviteFriend";
        }
    }
}

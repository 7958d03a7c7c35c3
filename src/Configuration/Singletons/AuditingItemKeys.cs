/*
 * Returns auditing item keys through one shared instance. GuestbookPost() returns a literal
 * spelled exactly like the method, so the key text and the member name stay the same.
 */
namespace DalroNia.Configuration
{
    /// <summary>
    /// 审核项目标识（各应用通过扩展方法添加）
    /// </summary>
    public class AuditingItemKeys
    {
        private static readonly AuditingItemKeys _instance = new AuditingItemKeys();

        private AuditingItemKeys()
        {
        }

        public static AuditingItemKeys Instance()
        {
            return _instance;
        }

        /// <summary>
        /// 留言
        /// </summary>
        public string GuestbookPost()
        {
            return "GuestbookPost";
        }
    }
}

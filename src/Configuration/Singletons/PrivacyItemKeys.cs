/*
 * Returns privacy item key strings through one shared instance. Every key is "UserProfile_"
 * followed by the field's name, so the keys share one prefix and each equals its method name.
 */
namespace DalroNia.Configuration
{
    /// <summary>
    /// 隐私项目标识（各应用通过扩展方法添加）
    /// </summary>
    public class PrivacyItemKeys
    {
        private static readonly PrivacyItemKeys _instance = new PrivacyItemKeys();

        private PrivacyItemKeys()
        {
        }

        public static PrivacyItemKeys Instance()
        {
            return _instance;
        }

        /// <summary>
        /// 邮箱
        /// </summary>
        public string UserProfile_Email()
        {
            // Example of the pattern: method UserProfile_Email() returns "UserProfile_Email". Any
            // new key added here should keep the prefix and match its method name in the same way.
            return "UserProfile_Email";
        }

        /// <summary>
        /// 手机
        /// </summary>
        public string UserProfile_Mobile()
        {
            return "UserProfile_Mobile";
        }

        /// <summary>
        /// MSN
        /// </summary>
        public string UserProfile_Msn()
        {
            return "UserProfile_Msn";
        }

        /// <summary>
        /// 雅虎通
        /// </summary>
        public string UserProfile_YahooIM()
        {
            return "UserProfile_YahooIM";
        }

        /// <summary>
        /// QQ
        /// </summary>
        public string UserProfile_QQ()
        {
            return "UserProfile_QQ";
        }

        /// <summary>
        /// Skype
        /// </summary>
        public string UserProfile_Skype()
        {
            return "UserProfile_Skype";
        }

        /// <summary>
        /// 个人联系信息
        /// </summary>
        public string UserProfile_PersonalContactInfo()
        {
            // This key and the next one stand for groups of contact details, unlike the
            // single-field keys above them.
            return "UserProfile_PersonalContactInfo";
        }

        /// <summary>
        /// 工作联系信息
        /// </summary>
        public string UserProfile_BusinessContactInfo()
        {
            return "UserProfile_BusinessContactInfo";
        }
    }
}

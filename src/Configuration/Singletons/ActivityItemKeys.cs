/*
 * Returns activity item key strings through one shared instance. Each method returns a fixed
 * literal that matches its own method name, so every caller of Instance() gets the same key text.
 */
namespace DalroNia.Configuration
{
    /// <summary>
    /// 动态项目标识（各应用通过扩展方法添加）
    /// </summary>
    public class ActivityItemKeys
    {
        /// <summary>
        /// Built once when the type is initialized. The private constructor below keeps this the
        /// only instance.
        /// </summary>
        private static readonly ActivityItemKeys _instance = new ActivityItemKeys();

        private ActivityItemKeys()
        {
        }

        public static ActivityItemKeys Instance()
        {
            return _instance;
        }

        /// <summary>
        /// 更新个人资料
        /// </summary>
        public string UpdateProfile()
        {
            return "UpdateProfile";
        }

        /// <summary>
        /// 更新头像
        /// </summary>
        public string UpdateAvatar()
        {
            return "UpdateAvatar";
        }
    }
}

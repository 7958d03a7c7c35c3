/*
 * Returns numeric application IDs through one shared instance: User() gives 1 and Friend() gives
 * 2. Code tells applications apart by these numbers, so each method must return a value no other
 * method here returns.
 */
namespace DalroNia.Configuration
{
    /// <summary>
    /// 应用程序ID（各应用通过扩展方法添加自己的ID）
    /// </summary>
    public class ApplicationIDs
    {
        private static readonly ApplicationIDs _instance = new ApplicationIDs();

        private ApplicationIDs()
        {
        }

        public static ApplicationIDs Instance()
        {
            return _instance;
        }

        /// <summary>
        /// 用户
        /// </summary>
        public int User()
        {
            return 1;
        }

        /// <summary>
        /// 好友
        /// </summary>
        public int Friend()
        {
            return 2;
        }
    }
}

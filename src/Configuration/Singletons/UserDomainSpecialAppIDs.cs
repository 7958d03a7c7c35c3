/*
 * Returns special application IDs for the user domain through one shared instance. Home() returns
 * 0, which is also default(int), so an int field that was never set reads as Home.
 */
namespace DalroNia.Configuration
{
    /// <summary>
    /// 个人空间中的特殊应用ID
    /// </summary>
    public class UserDomainSpecialAppIDs
    {
        private static readonly UserDomainSpecialAppIDs _instance = new UserDomainSpecialAppIDs();

        private UserDomainSpecialAppIDs()
        {
        }

        public static UserDomainSpecialAppIDs Instance()
        {
            return _instance;
        }

        /// <summary>
        /// 首页
        /// </summary>
        public int Home()
        {
            return 0;
        }
    }
}

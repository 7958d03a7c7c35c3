/*
 * Holds the process-wide user guestbook data provider, built when the type is first used from the
 * configured provider entry named UserGuestbookDataProvider. Instance returns that object. If the
 * created object is not a UserGuestbookDataProvider, the as cast leaves it null.
 */
namespace DalroNia.Application {
    /// <summary>
    /// 用户留言板数据提供者基类
    /// </summary>
    public abstract class UserGuestbookDataProvider:GuestbookDataProvider {
        public static readonly string UserGuestbookDataProviderName="UserGuestbookDataProvider";
        /// <summary>
        /// Singleton实现
        /// </summary>
        /// <returns></returns>
        public static UserGuestbookDataProvider Instance() {
            return _defaultInstance;
        }
        private static UserGuestbookDataProvider _defaultInstance=null;
        static UserGuestbookDataProvider() {
            CreateDefaultUserGuestbookDataProvider();
        }

        public static void CreateDefaultUserGuestbookDataProvider() {
            var config = Configuration.PRIBENIXConfig.Instance();
            var provider = config.Providers[UserGuestbookDataProviderName];

            _defaultInstance=Configuration.DataProviders.CreateInstance(provider) as UserGuestbookDataProvider;
        }
    }
}

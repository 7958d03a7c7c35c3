/*
 * Holds the single user link data provider, created in the static constructor from the configured
 * provider entry named UserLinkDataProvider. Instance returns it, and the as cast yields null if
 * the configured object is not a UserLinkDataProvider. The creator is private, so it cannot be
 * rebuilt from outside.
 */
namespace DalroNia.Application {
    /// <summary>
    /// User link data provider base class
    /// </summary>
    public abstract class UserLinkDataProvider:LinkDataProvider {
        public static readonly string UserLinkDataProviderName = "UserLinkDataProvider";
        /// <summary>
        /// Singleton implementation
        /// </summary>
        /// <returns></returns>
        public static UserLinkDataProvider Instance() {
            return _defaultInstance;
        }
        private static UserLinkDataProvider _defaultInstance = null;
        static UserLinkDataProvider() {
            CreateDefaultProvider();
        }
        private static void CreateDefaultProvider() {
            var config = Configuration.PRIBENIXConfig.Instance();
            var provider = config.Providers[UserLinkDataProviderName];
            _defaultInstance = Configuration.DataProviders.CreateInstance(provider) as UserLinkDataProvider;
        }
    }
}

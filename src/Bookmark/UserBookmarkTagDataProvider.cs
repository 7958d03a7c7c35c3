using DalroNia.Application;
using DalroNia.Configuration;

namespace DalroNia.Bookmark
{
    /// <summary>
    /// 用户书签标签数据提供器
    /// </summary>
    public abstract class UserBookmarkTagDataProvider : UserTagDataProvider
    {
        #region DataProviderName

        /// <summary>
        /// DataProviderName of UserBookmarkTagDataProvider
        /// </summary>
        public static readonly string UserBookmarkTagDataProviderName = "UserBookmarkTagDataProvider";

        #endregion

        #region Create Default Provider

        /// <summary>
        /// Set once by the static constructor. It is null when the configured provider is not a
        /// UserBookmarkTagDataProvider.
        /// </summary>
        private static UserBookmarkTagDataProvider _defaultInstance = null;

        /// <summary>
        /// Static constructor, use to init UserBookmarkTagDataProvider from provider config
        /// </summary>
        static UserBookmarkTagDataProvider() 
        {
            // Runs once, before the first use of this type's static members, so later config
            // changes are not picked up.
            CreateDefaultCommonProvider();
        }

        /// <summary>
        /// Get the default UserBookmarkTagDataProvider instance
        /// </summary>
        /// <returns>UserBookmarkTagDataProvider</returns>
        public static UserBookmarkTagDataProvider Instance()
        {
            return _defaultInstance;
        }

        /// <summary>
        /// Create CommonDataProvider from ConfigurationManager config
        /// </summary>
        private static void CreateDefaultCommonProvider()
        {
            PRIBENIXConfig config = PRIBENIXConfig.Instance();
            // The config entry must carry exactly the name in UserBookmarkTagDataProviderName.
            Provider pd = config.Providers[UserBookmarkTagDataProviderName];
            _defaultInstance = DataProviders.CreateInstance(pd) as UserBookmarkTagDataProvider;
        }

        #endregion
    }
}

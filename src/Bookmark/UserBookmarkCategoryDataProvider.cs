using DalroNia.Application;
using DalroNia.Common;
using DalroNia.Configuration;

namespace DalroNia.Bookmark
{
    /// <summary>
    /// 用户书签分类数据提供器
    /// </summary>
    public abstract class UserBookmarkCategoryDataProvider : UserCategoryDataProvider
    {
        #region DataProviderName

        /// <summary>
        /// DataProviderName of UserBookmarkCategoryDataProvider
        /// </summary>
        public static readonly string UserBookmarkCategoryDataProviderName = "UserBookmarkCategoryDataProvider";

        #endregion

        #region Create Default Provider

        /// <summary>
        /// Set once by the static constructor. It is null when the configured provider is not a
        /// UserBookmarkCategoryDataProvider.
        /// </summary>
        private static UserBookmarkCategoryDataProvider _defaultInstance = null;

        /// <summary>
        /// Static constructor, use to init UserBookmarkCategoryDataProvider from provider config
        /// </summary>
        static UserBookmarkCategoryDataProvider() 
        { 
            // Runs once, before the first use of this type's static members, so later config
            // changes are not picked up.
            CreateDefaultCommonProvider();
        }

        /// <summary>
        /// Get the default UserBookmarkCategoryDataProvider instance
        /// </summary>
        /// <returns>UserBookmarkCategoryDataProvider</returns>
        public static UserBookmarkCategoryDataProvider Instance()
        {
            return _defaultInstance;
        }

        /// <summary>
        /// Create CommonDataProvider from ConfigurationManager config
        /// </summary>
        private static void CreateDefaultCommonProvider()
        {
            PRIBENIXConfig config = PRIBENIXConfig.Instance();
            // The config entry must carry exactly the name in
            // UserBookmarkCategoryDataProviderName.
            Provider pd = config.Providers[UserBookmarkCategoryDataProviderName];
            _defaultInstance = DataProviders.CreateInstance(pd) as UserBookmarkCategoryDataProvider;
        }

        #endregion
    }
}

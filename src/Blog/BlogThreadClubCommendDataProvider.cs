using DalroNia.Club;
using DalroNia.Configuration;
namespace DalroNia.Blog {
    /// <summary>
    /// Abstract Thread  commend To Club  Data Provider
    /// </summary>
    public abstract class BlogThreadClubCommendDataProvider : ClubCommendDataProvider {
        //cutome provider
        public static readonly string BlogThreadClubCommendDataProviderName = "BlogThreadClubCommendDataProvider";
        
        private static SqlBlogClubCommendDataProvider _defaultInstance = null; //must use the member of custom provider

        #region ClubThreadCommendDataProvider Constructor
        /// <summary>
        /// The static constructor runs once, before the first use of the type, so Instance()
        /// returns the provider built from configuration.
        /// </summary>
        static BlogThreadClubCommendDataProvider() {
            //load custome member

            CreateDefaultCommonProvider();

        }

        public static BlogThreadClubCommendDataProvider Instance() {
            return _defaultInstance;
        }
        #endregion


        #region Create Default Common Provider


        /// <summary>
        /// Create Default Common Provider
        /// </summary>
        private static void CreateDefaultCommonProvider()
        {
            PRIBENIXConfig spsSection = PRIBENIXConfig.Instance();
            Provider providerInfo = spsSection.Providers[BlogThreadClubCommendDataProviderName];
            // If the configured provider is not a SqlBlogClubCommendDataProvider, the as cast
            // yields null and Instance() returns null.
            _defaultInstance = DataProviders.CreateInstance(providerInfo) as SqlBlogClubCommendDataProvider;//must use the member of custom provider
        }
        #endregion
    }
}

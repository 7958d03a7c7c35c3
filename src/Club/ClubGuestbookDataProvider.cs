using DalroNia.Application;
using DalroNia.Common;
using DalroNia.Configuration;
using DalroNia.ApplicationSupport;

namespace DalroNia.Club
{
    /// <summary>
    /// Represents the way to access storage by sql server
    /// </summary>
    public abstract class ClubGuestbookDataProvider : GuestbookDataProvider
    {
        /// <summary>
        /// Name for ClubGuestbookDataProvider
        /// </summary>
        private static readonly string dataProviderName = "ClubGuestbookDataProvider";

        /// <summary>
        /// Runs once before the type is first used, so Instance() returns the configured provider
        /// without an explicit setup call.
        /// </summary>
        static ClubGuestbookDataProvider()
        {
            CreateDefaultDataProvider();
        }



        #region Singleton
        /// <summary>
        /// Called to create default data provider
        /// </summary>
        public static void CreateDefaultDataProvider()
        {

            PRIBENIXConfig config = PRIBENIXConfig.Instance();
            Provider provider = config.Providers[dataProviderName];
            // The 'as' cast gives null if the configured type is not a ClubGuestbookDataProvider,
            // and Instance() then returns null.
            defaultInstance = DataProviders.CreateInstance(provider) as ClubGuestbookDataProvider;
        }

        /// <summary>
        /// Field initialisers run before the static constructor body, so this null is assigned
        /// first and then replaced by CreateDefaultDataProvider.
        /// </summary>
        private static ClubGuestbookDataProvider defaultInstance = null;

        /// <summary>
        /// get the default instance of this provider
        /// </summary>
        /// <returns></returns>
        public static ClubGuestbookDataProvider Instance()
        {
            return defaultInstance;
        }

      

        #endregion

        /// <summary>
        /// Prevents a default instance of the <see cref="ClubGuestbookDataProvider"/> class from being created.
        /// </summary>
        protected ClubGuestbookDataProvider()
        {

        }

    }
}

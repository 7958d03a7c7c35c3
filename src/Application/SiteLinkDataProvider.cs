/*
 * Abstract link provider for site links that loads one shared implementation when the type is
 * first used. The static constructor reads the SiteLinkDataProvider entry from PRIBENIXConfig and
 * builds it with DataProviders.CreateInstance, and Instance() returns it.
 */
using DalroNia.Common;
using DalroNia.Configuration;

namespace DalroNia.Application
{
    /// <summary>
    /// SiteLink Database Access Layer
    /// </summary>
    public abstract class SiteLinkDataProvider : LinkDataProvider
    {
        private static SiteLinkDataProvider _defaultInstance = null;
        public static readonly string SiteLinkDataProviderName = "SiteLinkDataProvider";

		static SiteLinkDataProvider()
		{
			CreateDefaultEmailProvider();
		}

		public static SiteLinkDataProvider Instance()
		{
			return SiteLinkDataProvider._defaultInstance;
		}

		private static void CreateDefaultEmailProvider()
		{
            // Read the configuration specific information for the current Provider
            PRIBENIXConfig section = PRIBENIXConfig.Instance();
            Provider dataProvider = section.Providers[SiteLinkDataProviderName];

            // The as cast leaves the instance null if the configured type does not derive from
            // SiteLinkDataProvider.
            _defaultInstance = DataProviders.CreateInstance(dataProvider) as SiteLinkDataProvider;
		}
    }
}

/*
 * Holds one shared photo club-commend data provider: the static constructor looks up the provider
 * entry named PhotoClubCommendDataProvider in PRIBENIXConfig and builds it through
 * DataProviders.CreateInstance, and Instance returns that same object to every caller.
 */
using System.Configuration.Provider;
using System.Data.SqlClient;


using DalroNia;

using DalroNia.Configuration;
using DalroNia.Common;
using DalroNia.Club;

namespace DalroNia.Gallery
{
	public abstract class PhotoClubCommendDataProvider : ClubCommendDataProvider
	{
		#region Static members

        public static readonly string PhotoClubCommendDataProviderName;

		static PhotoClubCommendDataProvider()
		{
            PhotoClubCommendDataProviderName = "PhotoClubCommendDataProvider";
           
            _defaultInstance = null;
            CreateDefaultCommonProvider();
		}

        private static SqlPhotoClubCommendDataProvider _defaultInstance;

		public static PhotoClubCommendDataProvider Instance()
		{
			return _defaultInstance;
		}

		private static void CreateDefaultCommonProvider()
		{
			// Get the data provider configuration values
			PRIBENIXConfig config = PRIBENIXConfig.Instance();

			// Get the provider entry
            Provider provider = config.Providers[PhotoClubCommendDataProviderName];

			// The as cast keeps only a SqlPhotoClubCommendDataProvider; any other created type
			// leaves the instance null.
			_defaultInstance = DataProviders.CreateInstance(provider) as SqlPhotoClubCommendDataProvider;
		}

		#endregion

        protected PhotoClubCommendDataProvider()
        {
        }
	}
}

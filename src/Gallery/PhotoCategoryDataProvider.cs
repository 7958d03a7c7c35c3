/*
 * Sets up the single photo category data provider and gives its SQL subclasses a shared row
 * mapper. The static constructor runs before first use. It finds the provider entry named
 * PhotoCategoryDataProvider in PRIBENIXConfig and builds it through DataProviders.CreateInstance,
 * and Instance then just returns that object. Subclasses turn each reader row into a UserCategory
 * with PopulatePhotoUserCategoryFromIDataReader.
 */
using System;
using System.Configuration.Provider;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Web;

using DalroNia.Configuration;
using DalroNia.Application;
using DalroNia.Common;
using DalroNia.Utils;


namespace DalroNia.Gallery
{
    /// <summary>
    /// Represents the base class for UserCategoryDataProvider to sql server.
    /// </summary>
    public abstract class PhotoCategoryDataProvider : UserCategoryDataProvider
    {
        #region Static Private fields
        public static readonly string PhotoCategoryDataProviderName;

        private static PhotoCategoryDataProvider _defaultInstance = null;
        #endregion

        #region Instance
        /// <summary>
        /// Returns the default instance.
        /// </summary>
        public static PhotoCategoryDataProvider Instance()
        {
            return _defaultInstance;
        }

        #endregion

        #region Constructors

        static PhotoCategoryDataProvider()
        {
            PhotoCategoryDataProviderName = "PhotoCategoryDataProvider";

            // Runs once, so the provider is built a single time for the app domain.
            CreateDefaultCommonProvider();
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// Loads the default data provider configuration from the
        /// configation file.
        /// </summary>
        private static void CreateDefaultCommonProvider()
        {
            PRIBENIXConfig settings = PRIBENIXConfig.Instance();
            Provider p = settings.Providers[PhotoCategoryDataProviderName];
            // The as cast yields null when the created object is not a PhotoCategoryDataProvider,
            // and Instance then returns null.
            _defaultInstance = DataProviders.CreateInstance(p) as PhotoCategoryDataProvider;
        }

        #endregion

        #region Protected & Internal Methods

        /// <summary>
        /// Expects every listed column in the current row. Convert.ToString turns DBNull into an
        /// empty string, while the integer and date conversions throw on DBNull.
        /// </summary>
        protected static UserCategory PopulatePhotoUserCategoryFromIDataReader(SqlDataReader dr)
        {
            UserCategory item = new UserCategory();

            item.UserID = Convert.ToInt32(dr["UserID"]);
            item.CategoryID = Convert.ToInt32(dr["CategoryID"]);
            item.CategoryName = Convert.ToString(dr["CategoryName"]);
            item.Description = Convert.ToString(dr["Description"]);
            item.DisplayOrder = Convert.ToInt32(dr["DisplayOrder"]);
            item.ItemCount = Convert.ToInt32(dr["ItemCount"]);
            item.MostRecentUpdateDate = Convert.ToDateTime(dr["MostRecentUpdateDate"]);
            item.DateCreated = Convert.ToDateTime(dr["DateCreated"]);
            // The column is named FeatureItemID while the property is FeaturedItemID.
            item.FeaturedItemID = Convert.ToInt32(dr["FeatureItemID"]);

            return item;
        }
        #endregion
    }
}

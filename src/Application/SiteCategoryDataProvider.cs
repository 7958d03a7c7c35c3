/*
 * Defines the storage operations for site categories and holds one shared provider instance. The
 * static constructor creates that instance from the configured provider named
 * "SiteCategoryDataProvider", and Instance returns it. Subclasses implement the abstract
 * operations and can use the protected helpers to turn a data-reader row into a SiteCategory or a
 * subtype of it.
 */
using System;
using System.Data;
using System.Collections.Generic;

using DalroNia.Common;
using DalroNia.Configuration;

namespace DalroNia.Application
{
    public abstract class SiteCategoryDataProvider
	{
        //		'Singleton instance of the SiteCategoryDataProvider
        public static readonly string SiteCategoryDataProviderName = "SiteCategoryDataProvider";

        private static SiteCategoryDataProvider _defaultInstance = null;

		/// <summary>
		/// Runs once, before the first use of the type, so Instance always returns the same object.
		/// </summary>
		static SiteCategoryDataProvider()
			{
				CreateDefaultCommonProvider();
			}

        public static SiteCategoryDataProvider Instance()
			{
				return _defaultInstance;
			}

		private static void CreateDefaultCommonProvider()
			{
                PRIBENIXConfig config = PRIBENIXConfig.Instance();
                Provider section = config.Providers[SiteCategoryDataProviderName];
				// The "as" cast leaves the instance null when the created object is not a
				// SiteCategoryDataProvider.
				_defaultInstance = DataProviders.CreateInstance(section) as SiteCategoryDataProvider;
			}

        public abstract SiteCategory CreateUpdate(SiteCategory siteCategory, DataProviderAction action);

        public abstract void Delete(int categoryID, List<int> allChildCategoryIDs);

        public abstract void Merge(int fromCategoryID, int toCategoryID);

        public abstract void Move(int fromCategoryID, int toCategoryID);

        public abstract List<SiteCategory> GetSiteCategories(int applicationID, out int maxDepth);

        public abstract List<T> GetSiteCategories<T>(out int maxDepth) where T : SiteCategory, new();

        //Cause event to like CreateUpdate, Delete, MergerSiteCategoryUpdateDepth, MoveSiteCategoryUpdateDepth 
        public abstract void UpdateSiteCategoryDepth(int CategoryID, int Depth);

        #region Protected methods
        /// <summary>
        /// Maps the current row by column name. Convert.ToInt32 throws on a DBNull value, while
        /// Convert.ToString turns DBNull into an empty string.
        /// </summary>
        protected static SiteCategory PopulateSiteCategoryFromIDataReader(IDataReader dr)
        {
            var siteCategory = new SiteCategory();

            siteCategory.CategoryID = Convert.ToInt32(dr["CategoryID"]);
            siteCategory.ParentID = Convert.ToInt32(dr["ParentID"]);
            siteCategory.ApplicationID = Convert.ToInt32(dr["ApplicationID"]);
            siteCategory.CategoryName = Convert.ToString(dr["CategoryName"]);
            siteCategory.Description = Convert.ToString(dr["Description"]);
            siteCategory.DisplayOrder = Convert.ToInt32(dr["DisplayOrder"]);
            siteCategory.Depth = Convert.ToInt32(dr["Depth"]);
            siteCategory.ChildCount = Convert.ToInt32(dr["ChildCount"]);
            siteCategory.ItemCount = Convert.ToInt32(dr["ItemCount"]);

            siteCategory.SetSerializerData(CommonDataProvider.PopulateSerializerDataFromIDataReader(dr));

            return siteCategory;
        }

        protected static T PopulateSiteCategoryFromIDataReader<T>(IDataReader dr) where T : SiteCategory, new()
        {
            // Same mapping as the untyped helper, but the object is built with new T() so
            // subclasses keep their own type.
            T siteCategory = new T();

            siteCategory.CategoryID = Convert.ToInt32(dr["CategoryID"]);
            siteCategory.ParentID = Convert.ToInt32(dr["ParentID"]);
            siteCategory.ApplicationID = Convert.ToInt32(dr["ApplicationID"]);
            siteCategory.CategoryName = Convert.ToString(dr["CategoryName"]);
            siteCategory.Description = Convert.ToString(dr["Description"]);
            siteCategory.DisplayOrder = Convert.ToInt32(dr["DisplayOrder"]);
            siteCategory.Depth = Convert.ToInt32(dr["Depth"]);
            siteCategory.ChildCount = Convert.ToInt32(dr["ChildCount"]);
            siteCategory.ItemCount = Convert.ToInt32(dr["ItemCount"]);

            siteCategory.SetSerializerData(CommonDataProvider.PopulateSerializerDataFromIDataReader(dr));

            return siteCategory;
        }
        /// <summary>
        /// Protected, so only subclasses can be created, through the configured provider.
        /// </summary>
        protected SiteCategoryDataProvider() { }

        #endregion
    }
}

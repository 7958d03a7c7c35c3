using System;
using System.Data;
using System.Collections.Generic;
using DalroNia.Common;

namespace DalroNia.Application
{
    /// <summary>
    /// Abstract data provider to support tagging
    /// </summary>
    public abstract class ApplicationTagDataProvider
    {
        /// <summary>
        /// Create a tag
        /// </summary>
        /// <param name="applicationTag"></param>
        /// <returns>The ID of the newly created ApplicationTag</returns>
        public abstract int CreateApplicationTag(ApplicationTag applicationTag);

        /// <summary>
        /// Update an existing ApplicationTag
        /// <param name="applicationTag">The ApplicationTag to update</param>
        /// <returns>true if the tag was updated</returns>
        /// </summary>
        public abstract bool UpdateApplicationTag(ApplicationTag applicationTag);
        
		/// <summary>
        /// Delete a tag
        /// </summary>
        /// <param name="tagID">The TagID of the ApplicationTag to delete</param>
		public abstract void DeleteApplicationTag(int tagID);
        
        /// <summary>
		/// Return an ApplicationTag by the specified tagID
		/// </summary>
		/// <param name="tagID">The TagID of the ApplicationTag you are looking for</param>
		/// <returns>An ApplicationTag</returns>
		public abstract ApplicationTag GetApplicationTag(int tagID);

        /// <summary>
        /// Returns an ApplicationTag object based on the specified tag name
        /// </summary>
        /// <param name="tagName">Name of the ApplicationTag</param>
        /// <returns>An ApplicationTag</returns>
        public abstract ApplicationTag GetApplicationTag(string tagName);
        
        /// <summary>
		/// Returns an ApplicationTags by search criteria
		/// </summary>
		/// <param name="query">The ApplicationTagQuery object with the filter criteria to be applied</param>
		/// <returns>A PagingDataSet of ApplicationTag</returns>
		public abstract PagingDataSet<ApplicationTag> GetApplicationTags(ApplicationTagQuery query);

        /// <summary>
        /// Returns a list of the application tags for the specified item
        /// </summary>
        /// <param name="itemID">The ID of the item to which the tags refer</param>
        /// <returns>A list of tags</returns>
        public abstract List<ApplicationTag> GetApplicationTagsOfItem(int itemID);

        /// <summary>
        /// Updated the tags applied to an item with the provided list of tag IDs
        /// </summary>
        /// <param name="itemID">The ID of the applied object</param>
        /// <param name="tagIDs">The list of tags to be applied to the item</param>
        public abstract void UpdateApplicationTagsOfItem(int itemID, List<int> tagIDs);

        /// <summary>
        /// Deletes the tags applied to an item
        /// </summary>
        /// <param name="itemID">The ID of the item to have the tags removed from</param>
        public abstract void DeleteInApplicationTagsOfItem(int itemID);

        /// <summary>
        /// Returns an ApplicationTag object from a database IDataReader.
        /// </summary>
        /// <param name="dr">IDataReader.</param>
        /// <returns>ApplicationTag.</returns>
        public static ApplicationTag PopulateApplicationTagFromIDataReader(IDataReader dr)
        {
            // Maps the reader's current row into a new ApplicationTag. The caller must already
            // have called Read, and the result set must contain all six columns read below, or the
            // lookup by name fails.
            ApplicationTag applicationTag = new ApplicationTag();
            // Convert.ToInt32 throws InvalidCastException on DBNull, so TagID, ItemCount and
            // UserID must be non-null in every row passed here.
            applicationTag.TagID = Convert.ToInt32(dr["TagID"]);
            // Convert.ToString turns DBNull into an empty string, so a null TagName or Author
            // comes back as "" rather than null.
            applicationTag.TagName = Convert.ToString(dr["TagName"]);
            // ItemCount is taken as the query returns it; nothing here recomputes it from the
            // items themselves.
            applicationTag.ItemCount = Convert.ToInt32(dr["ItemCount"]);
            applicationTag.UserID = Convert.ToInt32(dr["UserID"]);
            applicationTag.Author = Convert.ToString(dr["Author"]);
            // Convert.ToDateTime also throws on DBNull; LastModified has no fallback value.
            applicationTag.LastModified = Convert.ToDateTime(dr["LastModified"]);
            return applicationTag;
        }
   }
}

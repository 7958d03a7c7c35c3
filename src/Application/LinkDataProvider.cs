/*
 * Declares the storage contract for link categories and links, and maps data reader rows onto
 * LinkCategory and Link objects for concrete providers to reuse. The hasOwnerID flag lets one
 * mapper serve result sets with or without an owner column.
 */
using System;
using System.Collections.Generic;
using System.Data;
namespace DalroNia.Application {
    public abstract class LinkDataProvider {
        public abstract void CreateUpdateLinkCategory(LinkCategory category, DalroNia.Common.DataProviderAction action);
        public abstract void DeleteLinkCategory(int categoryID);
        public abstract LinkCategory GetLinkCategory(int categoryID);
        public abstract List<LinkCategory> GetLinkCategories(int ownerID);
        public abstract void CreateUpdateLink(Link link, DalroNia.Common.DataProviderAction action);
        public abstract void DeleteLink(int linkID);
        public abstract void DeleteLinksByCategoryID(int categoryID);
        public abstract Link GetLink(int linkID);
        public abstract List<Link> GetLinks(LinkQuery query);

        /// <summary>
        /// OwnerID is read from the UserID column, and only when hasOwnerID is true, so otherwise
        /// the reader need not contain that column. Every other column is converted directly, and a
        /// null there throws unless the target is a string.
        /// </summary>
        protected static LinkCategory PopulateLinkCategoryFromIReader(IDataReader dr, bool hasOwnerID) {
            var category = new LinkCategory();
            category.CategoryID = Convert.ToInt32(dr["CategoryID"]);
            category.CategoryName = Convert.ToString(dr["CategoryName"]);
            category.Description = Convert.ToString(dr["Description"]);
            category.DisplayOrder = Convert.ToInt32(dr["DisplayOrder"]);
            if(hasOwnerID)
                category.OwnerID = Convert.ToInt32(dr["UserID"]);
            return category;
        }
        protected static Link PopulateLinkFromIReader(IDataReader dr, bool hasOwnerID) {
            var link = new Link();
            link.LinkID = Convert.ToInt32(dr["LinkID"]);
            link.CategoryID = Convert.ToInt32(dr["CategoryID"]);
            link.Title = Convert.ToString(dr["Title"]);
            link.ImageUrl = Convert.ToString(dr["ImageUrl"]);
            link.LinkTitle = Convert.ToString(dr["LinkTitle"]);
            link.LinkHref = Convert.ToString(dr["LinkHref"]);
            link.DisplayOrder = Convert.ToInt32(dr["DisplayOrder"]);
            link.IsEnabled = Convert.ToBoolean(dr["IsEnabled"]);
            // The integer is cast to LinkTypes without a range check. CategoryName is read from
            // the same row, so the query must return the category's name alongside each link.
            link.LinkType = (LinkTypes)Convert.ToInt32(dr["LinkType"]);
            link.CategoryName = Convert.ToString(dr["CategoryName"]);
            if(hasOwnerID)
                link.OwnerID = Convert.ToInt32(dr["UserID"]);
            return link;
        }
    }
}

/*
 * Holds the criteria for a full-text photo search with defaults and fills them from an HTTP
 * request's query string. UserID resolves to SearchScopeUserID when that is positive. PageIndex is
 * never reported below 1. IsValid rejects a query that names no user, category, keyword, author or
 * tag.
 */
using System;
using System.Security.Cryptography;
using System.Web;

using DalroNia.Common;

namespace DalroNia.Gallery
{
    public class PhotoFullTextQuery
    {
        public int SearchScopeUserID = -1;

        int userID = -1;
        /// <summary>
        /// With SearchScopeUserID 7 and a stored user ID of 3 this returns 7; with
        /// SearchScopeUserID -1 it returns 3.
        /// </summary>
        public int UserID
        {
            get
            {
                if (SearchScopeUserID > 0)
                    return SearchScopeUserID;
                else
                    return this.userID;
            }
            set
            {
                this.userID = value;
            }
        }

        public int SiteCategoryID = -1;
        public bool IncludeSiteCategoryDescendant = true;

        public string Keyword = string.Empty;
        public string[] TagNames = null;
        public string Author = string.Empty;
        public bool IsPublicFilter = true;
        public FullTextQueryPhotosSortBy SortBy = FullTextQueryPhotosSortBy.Relevance;

        int pageIndex = 1;
        /// <summary>
        /// A stored value of 0 or below reads as 1; the stored value itself is not changed.
        /// </summary>
        public int PageIndex
        {
            get
            {
                if (pageIndex < 1)
                    return 1;
                else
                    return pageIndex;
            }
            set
            {
                pageIndex = value;
            }
        }
        public int PageSize = 20;

        public bool IsValid()
        {
            // Any single criterion is enough to make the query valid; IsPublicFilter, SortBy and
            // paging do not count.
            if (UserID <= 0 && SiteCategoryID <= 0 && string.IsNullOrEmpty(this.Keyword) && string.IsNullOrEmpty(this.Author) && (this.TagNames == null || this.TagNames.Length <= 0))
                return false;

            return true;
        }

        /// <summary>
        /// Only non-empty parameters are applied. A value that fails TryParse still overwrites its
        /// field with 0 or false: SiteCategoryID=abc sets SiteCategoryID to 0, not -1.
        /// </summary>
        public void ConvertFromQueryString(HttpRequestBase request)
        {
            if (!string.IsNullOrEmpty(request.QueryString["SearchScopeUserID"]))
                int.TryParse(request.QueryString["SearchScopeUserID"], out SearchScopeUserID);

            if (!string.IsNullOrEmpty(request.QueryString["UserID"]))
                int.TryParse(request.QueryString["UserID"], out userID);

            if (!string.IsNullOrEmpty(request.QueryString["SiteCategoryID"]))
                int.TryParse(request.QueryString["SiteCategoryID"], out this.SiteCategoryID);

            if (!string.IsNullOrEmpty(request.QueryString["IncludeSiteCategoryDescendant"]))
                bool.TryParse(request.QueryString["IncludeSiteCategoryDescendant"], out this.IncludeSiteCategoryDescendant);

            if (!string.IsNullOrEmpty(request.QueryString["Keyword"]))
                this.Keyword = request.QueryString["Keyword"];

            if (!string.IsNullOrEmpty(request.QueryString["TagNames"]))
                TagNames = request.QueryString["TagNames"].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

            if (!string.IsNullOrEmpty(request.QueryString["Author"]))
                this.Author = request.QueryString["Author"];

            if (!string.IsNullOrEmpty(request.QueryString["IsPublicFilter"]))
                bool.TryParse(request.QueryString["IsPublicFilter"], out IsPublicFilter);

            if (!string.IsNullOrEmpty(request.QueryString["SortBy"]))
            {
                // Any integer is cast straight to the enum without a range check, and a failed
                // parse gives 0.
                int i = 0;
                int.TryParse(request.QueryString["SortBy"], out i);
                this.SortBy = (FullTextQueryPhotosSortBy)i;
            }

            // The page size is read from the parameter named PaseSize.
            if (!string.IsNullOrEmpty(request.QueryString["PaseSize"]))
                int.TryParse(request.QueryString["PaseSize"], out this.PageSize);
        }
    }
}

/*
 * Describes a full-text search over file threads by user, site category, keyword, tags, author and
 * visibility, with sort order and paging. ConvertFromQueryString fills the fields from an HTTP
 * request's query string. IsValid then tells whether the result names at least one actual search
 * criterion.
 */
using System;
using DalroNia.Common;
using System.Web;

namespace DalroNia.File
{
    public class FileThreadFullTextQuery
    {
        public int SearchScopeUserID = -1;

        /// <summary>
        /// 用户id → NameValueTable.UserID
        /// </summary>
        private int userID = -1;
        public int UserID
        {
            get
            {
                // A positive SearchScopeUserID takes priority: with a scope of 5 and a userID of 9
                // the property returns 5. The stored userID only comes through when the scope is 0
                // or less.
                if (SearchScopeUserID > 0)
                    return SearchScopeUserID;

                return userID;
            }
            set
            {
                userID = value;
            }
        }

        /// <summary>
        /// 主题所属分类的ID → Sub_Threads.SiteCategoryID
        /// </summary>
        public int SiteCategoryID = -1;

        public bool IncludeSiteCategoryDescendant = true;

        /// <summary>
        /// 查询条件：主题关键词列表
        /// </summary>
        public string Keyword = string.Empty;

        /// <summary>
        /// 主题TAG包含的字符
        /// </summary>
        public string[] TagNames = null;

        /// <summary>
        /// 作者
        /// </summary>
        public string Author = string.Empty;

        /// <summary>
        /// 是否公开
        /// </summary>
        public bool IsPublicFilter = true;

        /// <summary>
        /// 排序方式
        /// </summary>
        public FullTextQueryFileThreadsSortBy SortBy = FullTextQueryFileThreadsSortBy.Relevance;

        private int pageIndex = 1;
        public int PageIndex
        {
            get { if (pageIndex < 1) return 1; else return pageIndex; }
            set { pageIndex = value; }
        }

        public int PageSize = 20;

        /// <summary>
        /// 检查查询字符合法性
        /// </summary>
        /// <returns></returns>
        public bool IsValid()
        {
            // Only the user, category, keyword, author and tag filters count, so IsPublicFilter,
            // SortBy or paging on their own never make a query valid. UserID here already reflects
            // SearchScopeUserID.
            if (UserID > 0 || SiteCategoryID > 0 || !string.IsNullOrEmpty(Keyword) || !string.IsNullOrEmpty(Author) || (TagNames != null && TagNames.Length > 0))
                return true;

            return false;
        }

        /// <summary>
        /// Only keys that are present with non-empty values touch a field, so absent keys keep
        /// their defaults. When a parse fails, TryParse still writes 0 or false into the target
        /// field. The UserID key writes the backing field directly, bypassing the scope override.
        /// </summary>
        public void ConvertFromQueryString(HttpRequestBase request)
        {
            int sint;
            if (!string.IsNullOrEmpty(request.QueryString["SearchScopeUserID"]))
                int.TryParse(request.QueryString["SearchScopeUserID"], out SearchScopeUserID);

            if (!string.IsNullOrEmpty(request.QueryString["UserID"]))
                int.TryParse(request.QueryString["UserID"], out userID);

            if (!string.IsNullOrEmpty(request.QueryString["SiteCategoryID"]))
                int.TryParse(request.QueryString["SiteCategoryID"], out SiteCategoryID);
            if (!string.IsNullOrEmpty(request.QueryString["IncludeSiteCategoryDescendant"]))
                bool.TryParse(request.QueryString["IncludeSiteCategoryDescendant"], out IncludeSiteCategoryDescendant);
            if (!string.IsNullOrEmpty(request.QueryString["Keyword"]))
                Keyword = request.QueryString["Keyword"];

            if (!string.IsNullOrEmpty(request.QueryString["TagNames"]))
                TagNames = request.QueryString["TagNames"].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

            if (!string.IsNullOrEmpty(request.QueryString["Author"]))
                Author = request.QueryString["Author"];

            if (!string.IsNullOrEmpty(request.QueryString["IsPublicFilter"]))
                bool.TryParse(request.QueryString["IsPublicFilter"], out IsPublicFilter);
            if (!string.IsNullOrEmpty(request.QueryString["SortBy"]))
            {
                // A non-numeric value leaves sint at 0, which is then cast to the sort enum; the
                // cast does not check that the number is a defined member.
                int.TryParse(request.QueryString["SortBy"], out sint);
                SortBy = (FullTextQueryFileThreadsSortBy)sint;
            }

            // The page size is read from the key "PaseSize".
            if (!string.IsNullOrEmpty(request.QueryString["PaseSize"]))
                int.TryParse(request.QueryString["PaseSize"], out PageSize);
         
        }
    }
}

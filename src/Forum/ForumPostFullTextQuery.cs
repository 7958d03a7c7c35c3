/*
 * Holds the filter, sort and paging settings for a full-text forum post search. It fills them from
 * the request query string and decides whether there are enough criteria to run a query. Fields
 * start at sentinel defaults (-1 for IDs, an empty keyword, a date scope of 90), which the two
 * check methods treat as "not set".
 */
namespace DalroNia.Forum
{
    using System.Data.SqlClient;
    using DalroNia.Common;
    using DalroNia.Utils;   
    using DalroNia.Web;
    using System.Web;
    public class ForumPostFullTextQuery
    {
        public int SearchScopeGroupID = -1;

        public int SectionID = -1;

        public bool IncludeSectionDescendant = true;

        public int UserID = -1;

        public string Keyword = string.Empty;

        public string TagName = null;

        public int DateScopes = 90;

        public FullTextQueryForumPostsSortBy SortBy = FullTextQueryForumPostsSortBy.Relevance;

        private int pageIndex = 1;

        /// <summary>
        /// Reads clamp anything below 1 to 1 but keep the stored value, so setting 0 or -5 still
        /// yields page 1.
        /// </summary>
        public int PageIndex
        {
            get
            {
                if (pageIndex < 1)
                {
                    return 1;
                }
                else
                {
                    return pageIndex;
                }
            }
            set
            {
                pageIndex = value;
            }
        }

        public int PageSize = 20;

        /// <summary>
        /// Only keys that are present and non-empty overwrite a field. A value that fails to parse
        /// is not skipped, because TryParse writes 0 (or false) to its out field, so SectionID=abc
        /// leaves SectionID at 0. PageIndex and SortBy are never read here, and PageSize is read
        /// from the "PaseSize" key.
        /// </summary>
        public void ConvertFromQueryString(HttpRequestBase request)
        {
            if (!string.IsNullOrEmpty(request.QueryString["SearchScopeGroupID"]))
                int.TryParse(request.QueryString["SearchScopeGroupID"], out SearchScopeGroupID);
            if (!string.IsNullOrEmpty(request.QueryString["IncludeSectionDescendant"]))
                bool.TryParse(request.QueryString["IncludeSectionDescendant"], out IncludeSectionDescendant);
            if (!string.IsNullOrEmpty(request.QueryString["SectionID"]))
                int.TryParse(request.QueryString["SectionID"], out SectionID);
            if (!string.IsNullOrEmpty(request.QueryString["UserID"]))
                int.TryParse(request.QueryString["UserID"], out UserID);
            if (!string.IsNullOrEmpty(request.QueryString["Keyword"]))
                Keyword = request.QueryString["Keyword"];
            if (!string.IsNullOrEmpty(request.QueryString["TagName"]))
                TagName = request.QueryString["TagName"];
            if (!string.IsNullOrEmpty(request.QueryString["PaseSize"]))
                int.TryParse(request.QueryString["PaseSize"], out PageSize);
            if (!string.IsNullOrEmpty(request.QueryString["DateScopes"]))
                int.TryParse(request.QueryString["DateScopes"], out DateScopes);
                 
        }
        /// <summary>
        /// 是否合法，可以进行查询
        /// </summary>
        /// <returns></returns>
        public bool IsValid()
        {
            // A default instance is invalid, since it has neither a keyword nor any extra
            // condition.
            return IsShowMoreCondition() || !string.IsNullOrEmpty(this.Keyword);
        }
        /// <summary>
        /// 是否是显示更多筛选
        /// </summary>
        /// <returns></returns>
        public bool IsShowMoreCondition()
        {
            // True when any ID filter is above zero, a tag is given, or the date scope differs
            // from its default of 90. For example, DateScopes=30 alone makes it true even with
            // every ID at -1.
            return !(this.SearchScopeGroupID <= 0 && this.SectionID <= 0 && this.UserID <= 0 && string.IsNullOrEmpty(this.TagName)) || this.DateScopes != 90 ;
        }
    }
}

/*
 * Holds the criteria for a full-text search of blog posts. The fields start with defaults, and
 * ConvertFromQueryString can then override some of them from the request. IsValid decides whether
 * enough was given for a search to run. Paging values are read through PageIndex, which never
 * reports a page below 1.
 */
using System.Web;

namespace DalroNia.Blog
{
    /// <summary>
    /// 日志全文检索的查询条件
    /// </summary>
    public class BlogThreadFullTextQuery
    {
        /// <summary>
        /// 只搜索该用户的日志（小于等于0时不限）
        /// </summary>
        public int UserID = -1;

        /// <summary>
        /// 站点分类（小于等于0时不限）
        /// </summary>
        public int SiteCategoryID = -1;

        /// <summary>
        /// 是否包含子分类
        /// </summary>
        public bool IncludeSiteCategoryDescendant = true;

        /// <summary>
        /// 只搜索公开的日志
        /// </summary>
        public bool IsPublicFilter = true;

        /// <summary>
        /// 搜索关键词
        /// </summary>
        public string Keyword = string.Empty;

        /// <summary>
        /// 标签
        /// </summary>
        public string[] TagNames = null;

        /// <summary>
        /// 作者
        /// </summary>
        public string Author = string.Empty;

        public FullTextQueryBlogThreadsSortBy SortBy = FullTextQueryBlogThreadsSortBy.Relevance;

        private int pageIndex = 1;
        /// <summary>
        /// 当前页码（从1开始）
        /// </summary>
        public int PageIndex
        {
            // Values below 1 read back as 1, so 0 or -3 become page 1, while the stored value
            // stays as set.
            get { return pageIndex < 1 ? 1 : pageIndex; }
            set { pageIndex = value; }
        }

        public int PageSize = 20;

        /// <summary>
        /// 根据 QueryString 填充查询条件
        /// </summary>
        public void ConvertFromQueryString(HttpRequestBase request)
        {
            // A parameter only overrides its field when it is present and non-empty, so absent
            // parameters keep the defaults above.
            if (!string.IsNullOrEmpty(request.QueryString["Keyword"]))
                Keyword = request.QueryString["Keyword"];
            if (!string.IsNullOrEmpty(request.QueryString["SearchScopeUserID"]))
                int.TryParse(request.QueryString["SearchScopeUserID"], out UserID);
            if (!string.IsNullOrEmpty(request.QueryString["SiteCategoryID"]))
                int.TryParse(request.QueryString["SiteCategoryID"], out SiteCategoryID);
            if (!string.IsNullOrEmpty(request.QueryString["TagNames"]))
                TagNames = request.QueryString["TagNames"].Split(',');
            if (!string.IsNullOrEmpty(request.QueryString["Author"]))
                Author = request.QueryString["Author"];
        }

        /// <summary>
        /// 查询条件是否有效（有关键词、用户、标签或作者）
        /// </summary>
        public bool IsValid()
        {
            // SiteCategoryID alone doesn't make a query valid; it needs a keyword, a positive user
            // ID, a non-empty tag array or an author.
            return !string.IsNullOrEmpty(Keyword) || UserID > 0 || (TagNames != null && TagNames.Length > 0) || !string.IsNullOrEmpty(Author);
        }
    }
}

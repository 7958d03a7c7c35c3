/*
 * Describes a full-text bookmark search: whose bookmarks, which site category, keyword, author,
 * visibility, tags, sort order and page. A caller fills it by hand or from a request's query
 * string through ConvertFromQueryString, then checks IsValid before searching. The effective user
 * comes from UserID, which prefers SearchScopeUserID over the stored userID.
 */
using System;
using DalroNia.Application;
using System.Web;

namespace DalroNia.Bookmark
{
    /// <summary>
    /// 书签查询参数
    /// </summary>
    public class BookmarkFullTextQuery
    {
        public int UserID
        {
            get 
            {
                // A positive SearchScopeUserID wins. With SearchScopeUserID 5 and userID 9 this
                // returns 5; with SearchScopeUserID left at -1 it returns 9.
                if (this.SearchScopeUserID > 0)
                    return this.SearchScopeUserID;
                
                return userID; 
            }
            set { userID = value; }
        }
        /// <summary>
        /// 搜索用户标识，该变量实际上是指定搜索哪个用户的书签，本应为UserID属性定义，但UserID包含了过多逻辑关系，不好理解
        /// </summary>
        public int SearchScopeUserID = -1;

        private int userID = -1;

        /// <summary>
        /// // 要搜索的站点分类标识，-1为全部,可通过SqlSiteCategoryProvider提取标识
        /// </summary>
        public int SiteCategoryID = -1;

        /// <summary>
        /// 是否匹配子类
        /// </summary>
        public bool IncludeSiteCategoryDescendant = true;
        /// <summary>
        /// 搜索关键词
        /// </summary>
        public string Keyword = string.Empty;
        /// <summary>
        /// 搜索书签的用户
        /// </summary>
        public string Author = string.Empty;
        /// <summary>
        /// 过滤不公开的书签
        /// </summary>
        public bool IsPublicFilter = true;
        /// <summary>
        /// 过滤标签
        /// </summary>
        public string[] TagNames = null;

        //数据排序相关信息
        /// <summary>
        /// 数据排序字段
        /// </summary>
        public FullTextSearchBookmarkSortBy SortBy = FullTextSearchBookmarkSortBy.DateCreated;
        /// <summary>
        /// 数据排序方向
        /// </summary>
        public DalroNia.Common.SortOrder SortOrder = Common.SortOrder.Descending;

        //分页相关信息
        private int pageIndex = 1;
        /// <summary>
        /// 当前页码
        /// </summary>
        public int PageIndex
        {
            // Values below 1 read as 1, so page 0 behaves as the first page.
            get { if (pageIndex < 1) return 1; return pageIndex; }
            set { pageIndex = value; }
        }

        /// <summary>
        /// 每页包含的数据量
        /// </summary>
        public int PageSize = 20;



        /// <summary>
        /// 根据Querystring属性填充查询条件
        /// </summary>
        public void ConvertFromQueryString(HttpRequestBase request)
        {
            // Only keys present with a non-empty value change the query; everything else keeps its
            // current value. A value that fails to parse still overwrites the field, because
            // TryParse sets its output to 0 or false. So SearchScopeUserID=abc makes it 0, and
            // IsPublicFilter=yes makes it false.
            if (!string.IsNullOrEmpty(request.QueryString["SearchScopeUserID"]))
                int.TryParse(request.QueryString["SearchScopeUserID"], out this.SearchScopeUserID);

            if (!string.IsNullOrEmpty(request.QueryString["Keyword"]))
                Keyword = request.QueryString["Keyword"];

            if (!string.IsNullOrEmpty(request.QueryString["IsPublicFilter"]))
                bool.TryParse(request.QueryString["IsPublicFilter"], out IsPublicFilter);

            // Sets the stored userID directly; if SearchScopeUserID is positive, the UserID getter
            // still returns that instead.
            if (!string.IsNullOrEmpty(request.QueryString["UserID"]))
                int.TryParse(request.QueryString["UserID"], out userID);

            // Splits on commas without trimming, so "a, b" gives "a" and " b"; a non-empty value
            // always yields at least one name.
            if (!string.IsNullOrEmpty(request.QueryString["TagNames"]))
                TagNames = request.QueryString["TagNames"].Split(',');
        }

        /// <summary>
        /// 验证此查询条件是否合法，在用此查询条件进行查询时首先判断此方法的返回值
        /// </summary>
        public bool IsValid()
        {
            // A search needs at least one narrowing condition: a keyword, a positive effective
            // UserID (which may come from SearchScopeUserID) or one or more tag names.
            // SiteCategoryID, Author or IsPublicFilter on their own do not make the query valid.
            if (!string.IsNullOrEmpty(this.Keyword) ||
                this.UserID > 0 ||
                (this.TagNames != null && this.TagNames.Length > 0)
            )
                return true;
            return false;
        }
    }
}

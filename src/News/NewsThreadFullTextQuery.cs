/*
 * Holds the filters, sort order and paging for a full-text news search, fills them from a
 * request's query string, and reports whether any filter narrows the search. Fields start at unset
 * markers (-1, empty string, null), and ConvertFromQueryString overwrites only those whose key is
 * present and non-empty, so it runs before IsValid.
 */
using System;
using DalroNia.Common;
using System.Web;

namespace DalroNia.News
{
    /// <summary>
    /// 用于检索新闻列表的一体化数据查询对象，包含用于新闻列表数据查询的必要数据字段
    /// </summary>
    public class NewsThreadFullTextQuery
    {
        public int SectionID = -1;
        public bool IncludeSectionDescendant = true;
        public int UserID = -1;
		public int PrefixID = -1;
		public string Keyword = string.Empty;
		public string[] TagNames = null;
		public string Author = string.Empty;

        public FullTextQueryNewsSortBy SortBy = FullTextQueryNewsSortBy.Relevance;
        private int pageIndex = 1;

        /// <summary>
        /// 获取或设置需要检索的页面索引数
        /// </summary>
        public int PageIndex
        {
            // Stored values below 1 read back as 1, so a stored 0 or -5 yields page 1.
            get { return (pageIndex < 1) ? 1 : pageIndex; }
            set { pageIndex = value; }
        }

        public int PageSize = 20;

		public bool IsValid()
		{
			// PrefixID, sorting and paging do not count here, so a query with only PrefixID=3 is
			// invalid.
			if (UserID <= 0 && SectionID <= 0
				&& string.IsNullOrEmpty(this.Keyword)
				&& string.IsNullOrEmpty(this.Author)
				&& (TagNames == null || TagNames.Length <=0)
				)
				return false;
			else
				return true;
		}


        public void ConvertFromQueryString(HttpRequestBase request)
        {
            int iValue;
            // A present but unparsable value makes TryParse write 0 into the field, so
            // SectionID=abc gives 0, which IsValid treats as unset. Bool keys fall back to false
            // the same way.
            if (!String.IsNullOrEmpty(request.QueryString["SectionID"]))
                int.TryParse(request.QueryString["SectionID"], out this.SectionID);

            if (!String.IsNullOrEmpty(request.QueryString["IncludeSectionDescendant"]))
                bool.TryParse(request.QueryString["IncludeSectionDescendant"], out this.IncludeSectionDescendant);

            if (!String.IsNullOrEmpty(request.QueryString["UserID"]))
                int.TryParse(request.QueryString["UserID"], out this.UserID);

            if (!String.IsNullOrEmpty(request.QueryString["PrefixID"]))
                int.TryParse(request.QueryString["PrefixID"], out this.PrefixID);

            if (!String.IsNullOrEmpty(request.QueryString["Keyword"]))
                this.Keyword = request.QueryString["Keyword"];

			// Empty pieces are dropped, so "a,,b," gives two tags and "," gives an empty array
			// that IsValid counts as no tags.
			if (!String.IsNullOrEmpty(request.QueryString["TagNames"]))
				this.TagNames = request.QueryString["TagNames"].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

			if (!String.IsNullOrEmpty(request.QueryString["Author"]))
				this.Author = request.QueryString["Author"];

            if (!String.IsNullOrEmpty(request.QueryString["SortBy"]))
            {
                // A failed parse leaves iValue at 0, and the cast accepts any integer, including
                // values with no named member.
                int.TryParse(request.QueryString["SortBy"], out iValue);
                this.SortBy = (FullTextQueryNewsSortBy)iValue;
            }

            // The page size comes only from the "PaseSize" key, and a failed parse sets it to 0.
            if (!String.IsNullOrEmpty(request.QueryString["PaseSize"]))
                int.TryParse(request.QueryString["PaseSize"], out this.PageSize);

        }
    }
}

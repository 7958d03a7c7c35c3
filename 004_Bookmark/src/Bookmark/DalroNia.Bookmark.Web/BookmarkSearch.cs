namespace DalroNia.LuceneSearch
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Text;
    using Lucene.Net.Analysis;
    using Lucene.Net.Analysis.Standard;
    using Lucene.Net.Documents;
    using Lucene.Net.Highlight;
    using Lucene.Net.Index;
    using Lucene.Net.QueryParsers;
    using Lucene.Net.Search;
    using DalroNia.Application;
    using DalroNia.Bookmark;
    using DalroNia.Common;
    using WhitespaceAnalyzers = Lucene.Net.Analysis.WhitespaceAnalyzer;
    using DalroNia.LuceneSearch.Analysis;
    using DalroNia.Configuration;
    using DalroNia.Utils;

    /// <summary>
    /// The management class for searching Bookmark Posts. 
    /// </summary>
    public class BookmarkSearch
    {
        private static readonly int MaxNumFragmentsRequired = 2;
        private static readonly string FragmentSeparator = "...";

        /// <summary>
        /// Searches the specified query.
        /// </summary>
        /// <param name="query">The query condition.</param>
        /// <returns></returns>
        public static SearchResultDataSet<Bookmark> Search(BookmarkFullTextQuery query)
        {
            DateTime beginTime = DateTime.Now;

            // Create the boolean query to result in a set of posts
            BooleanQuery searchQuery = new BooleanQuery();

            //所有操作必须是这个类型的
            Term applicationIDTerm = new Term(PostIndexFields.ApplicationID, ApplicationIDs.Instance().Bookmark().ToString());
            Query applicationIDQuery = new TermQuery(applicationIDTerm);
            searchQuery.Add(applicationIDQuery, BooleanClause.Occur.MUST);

            if (query.UserID > 0)
            {
                Term userTerm = new Term(PostIndexFields.UserID, query.UserID.ToString());
                Query userQuery = new TermQuery(userTerm);
                searchQuery.Add(userQuery, BooleanClause.Occur.MUST);
            }

            if (query.SiteCategoryID > 0)
            {
                if (query.IncludeSiteCategoryDescendant)
                {
                    QueryParser siteCategoryParser = new QueryParser(PostIndexFields.SiteCategoryID, new WhitespaceAnalyzers());
                    List<SiteCategory> siteCategories = SiteCategories.Instance(ApplicationIDs.Instance().Bookmark()).GetAllChilds(query.SiteCategoryID);
                    StringBuilder siteCategoryAggregatedQuery = new StringBuilder();

                    siteCategoryAggregatedQuery.Append(query.SiteCategoryID.ToString());

                    if (siteCategories != null)
                    {
                        foreach (SiteCategory siteCategory in siteCategories)
                        {
                            siteCategoryAggregatedQuery.Append(" " + siteCategory.CategoryID);
                        }
                    }

                    Query siteCategoryQuery = siteCategoryParser.Parse(siteCategoryAggregatedQuery.ToString());
                    searchQuery.Add(siteCategoryQuery, BooleanClause.Occur.MUST);
                }
                else
                {
                    Term siteCategoryTerm = new Term(PostIndexFields.SiteCategoryID, query.SiteCategoryID.ToString());
                    Query siteCategoryQuery = new TermQuery(siteCategoryTerm);
                    searchQuery.Add(siteCategoryQuery, BooleanClause.Occur.MUST);
                }
            }

            if (query.IsPublicFilter)
            {
                Term isPublicTerm = new Term(PostIndexFields.IsPublic, "true");
                Query isPublicQuery = new TermQuery(isPublicTerm);
                searchQuery.Add(isPublicQuery, BooleanClause.Occur.MUST);

            }

            Query keywordQuery = null;
            if (!string.IsNullOrEmpty(query.Keyword))
            {
                query.Keyword = StringUtilsForLucene.LuceneKeywordsScrubber(query.Keyword);

                if (!string.IsNullOrEmpty(query.Keyword))
                {

                    // Parser for performing fult text search
                    string[] searchField = { PostIndexFields.Subject, PostIndexFields.Body, PostIndexFields.Tags, PostIndexFields.Author };
                    MultiFieldQueryParser FTSParser = new MultiFieldQueryParser(searchField, new ThesaurusAnalyzer());
                    FTSParser.SetDefaultOperator(QueryParser.OR_OPERATOR);
                    FTSParser.SetLowercaseExpandedTerms(true);

                    if (StringUtilsForLucene.StartsWithLetterOrDigit(query.Keyword))
                        keywordQuery = FTSParser.Parse(query.Keyword.ToLower() + "*");
                    else
                        keywordQuery = FTSParser.Parse(query.Keyword);

                    searchQuery.Add(keywordQuery, BooleanClause.Occur.MUST);
                }
            }

            if (query.TagNames != null)
            {
                string keyword = string.Join(" ", query.TagNames);
                keyword = StringUtilsForLucene.LuceneKeywordsScrubber(keyword);

                if (!string.IsNullOrEmpty(keyword))
                {
                    QueryParser tagsParser = new QueryParser(PostIndexFields.TagKeywords, new ThesaurusAnalyzer());
                    Query tagsQuery = tagsParser.Parse(keyword);
                    searchQuery.Add(tagsQuery, BooleanClause.Occur.MUST);
                }
            }

            if (!string.IsNullOrEmpty(query.Author))
            {
                query.Author = StringUtilsForLucene.LuceneKeywordsScrubber(query.Author);

                if (!string.IsNullOrEmpty(query.Author))
                {
                    QueryParser authorParser = new QueryParser(PostIndexFields.Author, new WhitespaceAnalyzers());
                    Query authorQuery = authorParser.Parse(query.Author);
                    searchQuery.Add(authorQuery, BooleanClause.Occur.MUST);
                }
            }

            IndexSearcher searcher = new IndexSearcher(SearchConfiguration.Instance().PostIndexDirectory);

            // Perform search 
            Hits hits;

            // Sort by last updated date
            if (query.SortBy != FullTextSearchBookmarkSortBy.Popular)
            {
                Sort sort = new Sort(PostIndexFields.LastUpdatedDate, true);
                if (query.SortBy == FullTextSearchBookmarkSortBy.NewlyCreated)
                    sort = new Sort(PostIndexFields.LastUpdatedDate, true);

                hits = searcher.Search(searchQuery, sort);

            }
            else //热门
                hits = searcher.Search(searchQuery);

            // Populate dataset
            SearchResultDataSet<Bookmark> dataset = new SearchResultDataSet<Bookmark>();
            int startingIndex = (query.PageIndex - 1) * query.PageSize;
            int lastIndex = startingIndex + (query.PageSize);

            if (lastIndex > hits.Length())
                lastIndex = hits.Length();

            Highlighter highlighter = null;
            Analyzer highlightingAnalyzer = new Lucene.Net.Analysis.Standard.StandardAnalyzer();

            if (!String.IsNullOrEmpty(query.Keyword))
            {
                MultiFieldQueryParser queryParser = new MultiFieldQueryParser(new string[] { PostIndexFields.Subject, PostIndexFields.Body }, highlightingAnalyzer);
                Lucene.Net.Search.Query queryOnBody = queryParser.Parse(query.Keyword);

                highlighter = new Highlighter(
                    new SimpleHTMLFormatter("<font color=\"#c60a00\">", "</font>"),
                    new QueryScorer(queryOnBody));
                highlighter.SetTextFragmenter(new SimpleFragmenter(50));
            }

            for (int i = startingIndex; i < lastIndex; i++)
            {
                Bookmark searchMatch = ConvertDocumentToBookmark(hits.Doc(i));

                // Highlighting
                if (!String.IsNullOrEmpty(query.Keyword))
                {
                    // Get highlighted text fragments
                    string title = searchMatch.Body;
                    TokenStream tokenStreamBody = highlightingAnalyzer.TokenStream(PostIndexFields.Body, new StringReader(title));
                    string fragsBody = highlighter.GetBestFragments(tokenStreamBody, title, MaxNumFragmentsRequired, FragmentSeparator);
                    if (!String.IsNullOrEmpty(fragsBody))
                        searchMatch.Body = fragsBody;
                    else
                        searchMatch.Body = HtmlUtils.TrimHtml(searchMatch.Body, 100);

                    string body = searchMatch.Title;
                    TokenStream tokenStreamTitle = highlightingAnalyzer.TokenStream(PostIndexFields.Subject, new StringReader(body));
                    string fragsTitle = highlighter.GetBestFragments(tokenStreamTitle, body, MaxNumFragmentsRequired, FragmentSeparator);
                    if (!String.IsNullOrEmpty(fragsTitle))
                        searchMatch.Title = fragsTitle;
                }

                dataset.Records.Add(searchMatch);
            }

            searcher.Close();

            dataset.TotalRecords = hits.Length();

            DateTime endTime = DateTime.Now;
            dataset.SearchDuration = ((endTime.Ticks - beginTime.Ticks) / 10000000.0f);
            dataset.PageIndex = query.PageIndex;
            dataset.PageSize = query.PageSize;

            return dataset;
        }

        private static Bookmark ConvertDocumentToBookmark(Document doc)
        {
            Bookmark searchMatch = new Bookmark();


            int userID;
            int.TryParse(doc.Get(PostIndexFields.UserID), out userID);
            searchMatch.UserID = userID;

            searchMatch.Author = doc.Get(PostIndexFields.Author);

            int threadID;
            int.TryParse(doc.Get(PostIndexFields.ThreadID), out threadID);
            searchMatch.BookmarkID = threadID;

            searchMatch.Title = doc.Get(PostIndexFields.Subject);
            searchMatch.Body = doc.Get(PostIndexFields.Body);

            int siteCategoryID;
            int.TryParse(doc.Get(PostIndexFields.SiteCategoryID), out siteCategoryID);
            searchMatch.SiteCategoryID = siteCategoryID;

            string[] tags = doc.GetValues(PostIndexFields.Tags);
            searchMatch.Tags = new List<UserTag>();
            if (tags != null && tags.Length > 0)
            {
                foreach (string tag in tags)
                {
                    UserTag userTag = new UserTag();
                    userTag.TagName = tag;
                    searchMatch.Tags.Add(userTag);
                }
            }

            bool isPublic;
            bool.TryParse(doc.Get(PostIndexFields.IsPublic), out isPublic);
            searchMatch.IsPublic = isPublic;

            int auditingStatus = (int)AuditingStatuses.Normal;
            int.TryParse(doc.Get(PostIndexFields.AuditingStatus), out auditingStatus);
            searchMatch.AuditingStatus = (AuditingStatuses)auditingStatus;

            try
            {
                searchMatch.DateCreated = DateTools.StringToDate(doc.Get(PostIndexFields.PostDate));
            }
            catch
            {
            }

            return searchMatch;
        }
    }
}

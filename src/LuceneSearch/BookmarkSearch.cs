/*
 * Runs a full-text search over the post index for bookmarks by building a Lucene BooleanQuery
 * whose clauses must all match. It opens the index directory from SearchConfiguration, sorts or
 * scores the hits, and converts one page of result documents back into Bookmark objects. When a
 * keyword is given, matching text in each returned body and title is wrapped in highlight markup.
 * The result set carries the page, the total hit count and the elapsed time in seconds.
 */
namespace DalroNia.LuceneSearch
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Text;
    using Lucene.Net.Analysis;
    using Lucene.Net.Analysis.Standard;
    using Lucene.Net.Analysis.Core;
    using Lucene.Net.Documents;
    using Lucene.Net.Search.Highlight;
    using Lucene.Net.Index;
    using Lucene.Net.QueryParsers.Classic;
    using Lucene.Net.Search;
    using Lucene.Net.Store;
    using Lucene.Net.Util;
    using DalroNia.Application;
    using DalroNia.Bookmark;
    using DalroNia.Common;
    using WhitespaceAnalyzers = Lucene.Net.Analysis.Core.WhitespaceAnalyzer;
    using DalroNia.LuceneSearch.Analysis;
    using DalroNia.Configuration;
    using DalroNia.Utils;

    /// <summary>
    /// The management class for searching Bookmark Posts. 
    /// </summary>
    public class BookmarkSearch
    {
        /// <summary>
        /// At most two highlighted fragments are joined per field, separated by an ellipsis.
        /// </summary>
        private static readonly int MaxNumFragmentsRequired = 2;
        private static readonly string FragmentSeparator = "...";

        /// <summary>
        /// Searches the specified query.
        /// </summary>
        /// <param name="query">The query condition.</param>
        /// <returns></returns>
        public static SearchResultDataSet<DalroNia.Bookmark.Bookmark> Search(BookmarkFullTextQuery query)
        {
            DateTime beginTime = DateTime.Now;

            // Create the boolean query to result in a set of posts
            BooleanQuery searchQuery = new BooleanQuery();

            //所有操作必须是这个类型的
            Term applicationIDTerm = new Term(PostIndexFields.ApplicationID, ApplicationIDs.Instance().Bookmark().ToString());
            // A required clause limits every search to documents indexed under the bookmark
            // application ID.
            Query applicationIDQuery = new TermQuery(applicationIDTerm);
            searchQuery.Add(applicationIDQuery, Occur.MUST);

            // A UserID or SiteCategoryID of zero or less adds no filter.
            if (query.UserID > 0)
            {
                Term userTerm = new Term(PostIndexFields.UserID, query.UserID.ToString());
                Query userQuery = new TermQuery(userTerm);
                searchQuery.Add(userQuery, Occur.MUST);
            }

            if (query.SiteCategoryID > 0)
            {
                if (query.IncludeSiteCategoryDescendant)
                {
                    // With descendants included, the category and all its children are written as
                    // space-separated IDs, e.g. "5 12 13", which a whitespace analyzer parses into
                    // separate terms; with the parser's default OR operator, a document in any of
                    // them matches.
                    QueryParser siteCategoryParser = new QueryParser(LuceneVersion.LUCENE_48, PostIndexFields.SiteCategoryID, new WhitespaceAnalyzers(LuceneVersion.LUCENE_48));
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
                    searchQuery.Add(siteCategoryQuery, Occur.MUST);
                }
                else
                {
                    Term siteCategoryTerm = new Term(PostIndexFields.SiteCategoryID, query.SiteCategoryID.ToString());
                    Query siteCategoryQuery = new TermQuery(siteCategoryTerm);
                    searchQuery.Add(siteCategoryQuery, Occur.MUST);
                }
            }

            if (query.IsPublicFilter)
            {
                Term isPublicTerm = new Term(PostIndexFields.IsPublic, "true");
                Query isPublicQuery = new TermQuery(isPublicTerm);
                searchQuery.Add(isPublicQuery, Occur.MUST);

            }

            Query keywordQuery = null;
            if (!string.IsNullOrEmpty(query.Keyword))
            {
                // The keyword is passed through the scrubber and stored back on the query, so the
                // later highlighting uses the scrubbed text; if it ends up empty, no keyword
                // clause is added.
                query.Keyword = StringUtilsForLucene.LuceneKeywordsScrubber(query.Keyword);

                if (!string.IsNullOrEmpty(query.Keyword))
                {

                    // Parser for performing fult text search
                    string[] searchField = { PostIndexFields.Subject, PostIndexFields.Body, PostIndexFields.Tags, PostIndexFields.Author };
                    // The keyword is searched in subject, body, tags and author with OR between
                    // its terms, so any one term can satisfy the clause.
                    MultiFieldQueryParser FTSParser = new MultiFieldQueryParser(LuceneVersion.LUCENE_48, searchField, new ThesaurusAnalyzer());
                    FTSParser.DefaultOperator = QueryParser.OR_OPERATOR;
                    FTSParser.LowercaseExpandedTerms = true;

                    // A keyword starting with a letter or digit becomes a lowercase prefix query;
                    // for example "Lucene" is parsed as "lucene*" and also matches "lucenenet".
                    if (StringUtilsForLucene.StartsWithLetterOrDigit(query.Keyword))
                        keywordQuery = FTSParser.Parse(query.Keyword.ToLower() + "*");
                    else
                        keywordQuery = FTSParser.Parse(query.Keyword);

                    searchQuery.Add(keywordQuery, Occur.MUST);
                }
            }

            if (query.TagNames != null)
            {
                // Tag names are joined with spaces into one query on the tag keyword field; with
                // OR as the parser default, any listed tag can match.
                string keyword = string.Join(" ", query.TagNames);
                keyword = StringUtilsForLucene.LuceneKeywordsScrubber(keyword);

                if (!string.IsNullOrEmpty(keyword))
                {
                    QueryParser tagsParser = new QueryParser(LuceneVersion.LUCENE_48, PostIndexFields.TagKeywords, new ThesaurusAnalyzer());
                    Query tagsQuery = tagsParser.Parse(keyword);
                    searchQuery.Add(tagsQuery, Occur.MUST);
                }
            }

            if (!string.IsNullOrEmpty(query.Author))
            {
                query.Author = StringUtilsForLucene.LuceneKeywordsScrubber(query.Author);

                if (!string.IsNullOrEmpty(query.Author))
                {
                    // The author query uses a whitespace analyzer, so author names are matched as
                    // whole tokens without lowercasing.
                    QueryParser authorParser = new QueryParser(LuceneVersion.LUCENE_48, PostIndexFields.Author, new WhitespaceAnalyzers(LuceneVersion.LUCENE_48));
                    Query authorQuery = authorParser.Parse(query.Author);
                    searchQuery.Add(authorQuery, Occur.MUST);
                }
            }

            // A new searcher is opened on each call; its reader is disposed after the page is
            // built.
            IndexSearcher searcher = new IndexSearcher(DirectoryReader.Open(FSDirectory.Open(new DirectoryInfo(SearchConfiguration.Instance().PostIndexDirectory))));

            // Perform search 
            TopDocs hits;

            // Sort by last updated date
            if (query.SortBy != FullTextSearchBookmarkSortBy.Popular)
            {
                // Sort fields are read as strings in reverse order, so the newest last-updated
                // date comes first, or the newest post date for NewlyCreated; Popular uses
                // relevance score instead.
                Sort sort = new Sort(new SortField(PostIndexFields.LastUpdatedDate, SortFieldType.STRING, true));
                if (query.SortBy == FullTextSearchBookmarkSortBy.NewlyCreated)
                    sort = new Sort(new SortField(PostIndexFields.PostDate, SortFieldType.STRING, true));

                // Asking for MaxDoc hits, at least 1 because Lucene needs a positive count,
                // collects every match so any page can be cut out below.
                hits = searcher.Search(searchQuery, null, Math.Max(1, searcher.IndexReader.MaxDoc), sort);

            }
            else //热门
                hits = searcher.Search(searchQuery, Math.Max(1, searcher.IndexReader.MaxDoc));

            // Populate dataset
            SearchResultDataSet<DalroNia.Bookmark.Bookmark> dataset = new SearchResultDataSet<DalroNia.Bookmark.Bookmark>();
            // Page window example: PageIndex 3 with PageSize 10 gives indexes 20 to 29; with 25
            // hits, lastIndex is clamped to 25 and five records return, and a start beyond the
            // hits returns an empty page.
            int startingIndex = (query.PageIndex - 1) * query.PageSize;
            int lastIndex = startingIndex + (query.PageSize);

            if (lastIndex > hits.ScoreDocs.Length)
                lastIndex = hits.ScoreDocs.Length;

            Highlighter highlighter = null;
            // Highlighting uses a separate StandardAnalyzer query on subject and body, matching
            // the analyzer that tokenizes the stored text below.
            Analyzer highlightingAnalyzer = new Lucene.Net.Analysis.Standard.StandardAnalyzer(LuceneVersion.LUCENE_48);

            if (!String.IsNullOrEmpty(query.Keyword))
            {
                MultiFieldQueryParser queryParser = new MultiFieldQueryParser(LuceneVersion.LUCENE_48, new string[] { PostIndexFields.Subject, PostIndexFields.Body }, highlightingAnalyzer);
                Lucene.Net.Search.Query queryOnBody = queryParser.Parse(query.Keyword);

                highlighter = new Highlighter(
                    new SimpleHTMLFormatter("<font color=\"#c60a00\">", "</font>"),
                    new QueryScorer(queryOnBody));
                // The fragmenter splits text into pieces of about 50 characters.
                highlighter.TextFragmenter = new SimpleFragmenter(50);
            }

            for (int i = startingIndex; i < lastIndex; i++)
            {
                DalroNia.Bookmark.Bookmark searchMatch = ConvertDocumentToBookmark(searcher.Doc(hits.ScoreDocs[i].Doc));

                // Highlighting
                if (!String.IsNullOrEmpty(query.Keyword))
                {
                    // Get highlighted text fragments
                    string title = searchMatch.Body;
                    // The body is highlighted first; when no fragment matches, it falls back to
                    // HtmlUtils.TrimHtml with a length of 100.
                    TokenStream tokenStreamBody = highlightingAnalyzer.GetTokenStream(PostIndexFields.Body, new StringReader(title));
                    string fragsBody = highlighter.GetBestFragments(tokenStreamBody, title, MaxNumFragmentsRequired, FragmentSeparator);
                    if (!String.IsNullOrEmpty(fragsBody))
                        searchMatch.Body = fragsBody;
                    else
                        searchMatch.Body = HtmlUtils.TrimHtml(searchMatch.Body, 100);

                    string body = searchMatch.Title;
                    // The title is replaced only when it has a highlighted fragment; otherwise it
                    // stays as stored.
                    TokenStream tokenStreamTitle = highlightingAnalyzer.GetTokenStream(PostIndexFields.Subject, new StringReader(body));
                    string fragsTitle = highlighter.GetBestFragments(tokenStreamTitle, body, MaxNumFragmentsRequired, FragmentSeparator);
                    if (!String.IsNullOrEmpty(fragsTitle))
                        searchMatch.Title = fragsTitle;
                }

                dataset.Records.Add(searchMatch);
            }

            searcher.IndexReader.Dispose();

            // TotalRecords comes from TotalHits, the full match count, not the number of records
            // on this page.
            dataset.TotalRecords = hits.TotalHits;

            DateTime endTime = DateTime.Now;
            // Ticks are 100-nanosecond units, so dividing by 10,000,000 gives seconds; for example
            // 2,500,000 ticks is 0.25.
            dataset.SearchDuration = ((endTime.Ticks - beginTime.Ticks) / 10000000.0f);
            dataset.PageIndex = query.PageIndex;
            dataset.PageSize = query.PageSize;

            return dataset;
        }

        /// <summary>
        /// Rebuilds a Bookmark from stored index fields; numeric fields that are missing or
        /// unparsable become 0, and the ThreadID field fills BookmarkID.
        /// </summary>
        private static DalroNia.Bookmark.Bookmark ConvertDocumentToBookmark(Document doc)
        {
            DalroNia.Bookmark.Bookmark searchMatch = new DalroNia.Bookmark.Bookmark();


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

            // Each stored tag value becomes a UserTag carrying only its name; with no tags the
            // list is empty, not null.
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
            // bool.TryParse accepts "true" in any letter case; a missing value yields false.
            bool.TryParse(doc.Get(PostIndexFields.IsPublic), out isPublic);
            searchMatch.IsPublic = isPublic;

            int auditingStatus = (int)AuditingStatuses.Normal;
            int.TryParse(doc.Get(PostIndexFields.AuditingStatus), out auditingStatus);
            searchMatch.AuditingStatus = (AuditingStatuses)auditingStatus;

            try
            {
                // DateTools.StringToDate parses the index date format; on failure, DateCreated
                // keeps the value the new Bookmark gave it.
                searchMatch.DateCreated = DateTools.StringToDate(doc.Get(PostIndexFields.PostDate));
            }
            catch
            {
            }

            return searchMatch;
        }
    }
}

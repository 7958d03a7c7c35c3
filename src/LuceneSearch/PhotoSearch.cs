/*
 * Runs a paged full-text search over gallery photos in the Lucene post index. Search combines the
 * gallery application ID and each supplied filter (user, site category with optional descendants,
 * public flag, keyword, tag names, author) as required clauses of one BooleanQuery. It collects
 * enough top hits to reach the requested page and copies that page into Photo objects through
 * ConvertDocumentToPhoto. When a keyword survives scrubbing, the body becomes highlighted
 * fragments or a trimmed excerpt, and the subject is highlighted if it matches. The index reader
 * is opened per call and disposed before the result set, with totals and elapsed seconds, is
 * returned.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Lucene.Net.Analysis;
using Lucene.Net.Analysis.Standard;
using Lucene.Net.Documents;
using Lucene.Net.Search.Highlight;
using Lucene.Net.QueryParsers.Classic;
using Lucene.Net.Search;
using DalroNia.Application;
using DalroNia.Common;
using DalroNia.Configuration;
using DalroNia.Gallery;
using Lucene.Net.Index;
using Lucene.Net.Analysis.Core;
using Lucene.Net.Store;
using Lucene.Net.Util;
using DalroNia.LuceneSearch.Analysis;
using System.IO;
using DalroNia.Utils;
using DalroNia.Club;

namespace DalroNia.LuceneSearch
{
    public static class PhotoSearch
    {
        /// <summary>
        /// At most two highlighted fragments are kept per field, joined by the separator below.
        /// </summary>
        private static readonly int MaxNumFragmentsRequired = 2;
        private static readonly string FragmentSeparator = "...";
        public static SearchResultDataSet<Photo> Search(PhotoFullTextQuery query)
        {
            DateTime startDate = DateTime.Now;
            BooleanQuery booleanQuery = new BooleanQuery();
            // Every clause is added with Occur.MUST, so a document must satisfy all supplied
            // filters; this clause limits results to gallery items.
            Term applicationIDTerm = new Term(PostIndexFields.ApplicationID, ApplicationIDs.Instance().Gallery().ToString());
            Query applicationIDQuery = new TermQuery(applicationIDTerm);
            booleanQuery.Add(applicationIDQuery, Occur.MUST);
            if (query.UserID > 0)
            {
                Term userIDTerm = new Term(PostIndexFields.UserID, query.UserID.ToString());
                Query userIDQuery = new TermQuery(userIDTerm);
                booleanQuery.Add(userIDQuery, Occur.MUST);
            }
            if (query.SiteCategoryID > 0)
            {
                // Builds a space-separated ID list that is parsed with OR as the default operator,
                // so any listed category matches: category 5 with children 12 and 13 gives "5 12
                // 13". WhitespaceAnalyzer keeps each number as one token.
                if (query.IncludeSiteCategoryDescendant)
                {
                    QueryParser siteCategoryIDQueryParser = new QueryParser(LuceneVersion.LUCENE_48, PostIndexFields.SiteCategoryID, new WhitespaceAnalyzer(LuceneVersion.LUCENE_48));
                    List<SiteCategory> siteCategories = SiteCategories.Instance(ApplicationIDs.Instance().Gallery()).GetAllChilds(query.SiteCategoryID);
                    StringBuilder siteCategoryIDQueryString = new StringBuilder();
                    siteCategoryIDQueryString.Append(query.SiteCategoryID.ToString());
                    if (siteCategories != null)
                    {
                        foreach (SiteCategory siteCategory in siteCategories)
                        {
                            siteCategoryIDQueryString.Append(" " + siteCategory.CategoryID);
                        }
                    }
                    Query siteCategoryIDsQuery = siteCategoryIDQueryParser.Parse(siteCategoryIDQueryString.ToString());
                    booleanQuery.Add(siteCategoryIDsQuery, Occur.MUST);
                }
                else
                {
                    Term siteCategoryIDTerm = new Term(PostIndexFields.SiteCategoryID, query.SiteCategoryID.ToString());
                    Query siteCategoryIDQuery = new TermQuery(siteCategoryIDTerm);
                    booleanQuery.Add(siteCategoryIDQuery, Occur.MUST);
                }
            }
            if (query.IsPublicFilter)
            {
                Term isPublicTerm = new Term(PostIndexFields.IsPublic, "true");
                Query isPublicQuery = new TermQuery(isPublicTerm);
                booleanQuery.Add(isPublicQuery, Occur.MUST);
            }
            Query keywordQuery = null;
            
            if (!string.IsNullOrEmpty(query.Keyword))
            {

                // The scrubbed keyword replaces query.Keyword, so the later highlighting uses it
                // too; if scrubbing leaves nothing, neither a keyword clause nor highlighting is
                // applied.
                query.Keyword = StringUtilsForLucene.LuceneKeywordsScrubber(query.Keyword);
                if (!string.IsNullOrEmpty(query.Keyword))
                {

                    // Terms from any of the five fields may match, combined with OR.
                    MultiFieldQueryParser keywordQueryParser = new MultiFieldQueryParser(LuceneVersion.LUCENE_48, new string[] { PostIndexFields.Subject, PostIndexFields.Body, PostIndexFields.Tags, PostIndexFields.UserCategoryName, PostIndexFields.Author }, new ThesaurusAnalyzer());
                    keywordQueryParser.LowercaseExpandedTerms = true;
                    keywordQueryParser.DefaultOperator = QueryParser.OR_OPERATOR;
                    // A keyword starting with a letter or digit is lowercased and given a trailing
                    // wildcard, so "Red Car" is parsed as "red car*": red, or any term beginning
                    // with car.
                    if (StringUtilsForLucene.StartsWithLetterOrDigit(query.Keyword))
                        keywordQuery = keywordQueryParser.Parse(query.Keyword.ToLower() + "*");
                    else
                        keywordQuery = keywordQueryParser.Parse(query.Keyword);
                    booleanQuery.Add(keywordQuery, Occur.MUST);
                }
            }
            if (query.TagNames != null)
            {
                // Tag names are joined with spaces and parsed against TagKeywords; an empty array
                // yields an empty string and adds no clause.
                string tagNamesQuery = string.Join(" ", query.TagNames);
                tagNamesQuery = StringUtilsForLucene.LuceneKeywordsScrubber(tagNamesQuery);
                if (!string.IsNullOrEmpty(tagNamesQuery))
                {
                    QueryParser tagNamesParser = new QueryParser(LuceneVersion.LUCENE_48, PostIndexFields.TagKeywords, new ThesaurusAnalyzer());
                    booleanQuery.Add(tagNamesParser.Parse(tagNamesQuery), Occur.MUST);
                }
            }
          

            if (!string.IsNullOrEmpty(query.Author))
            {
                query.Author = StringUtilsForLucene.LuceneKeywordsScrubber(query.Author);
                if (!string.IsNullOrEmpty(query.Author))
                {
                    // WhitespaceAnalyzer splits on spaces without lowercasing, so author tokens
                    // match only in the case they were indexed with.
                    QueryParser authorParser = new QueryParser(LuceneVersion.LUCENE_48, PostIndexFields.Author, new WhitespaceAnalyzer(LuceneVersion.LUCENE_48));
                    booleanQuery.Add(authorParser.Parse(query.Author), Occur.MUST);
                }
            }
            // The index directory comes from SearchConfiguration; a fresh reader is opened for
            // every search and disposed after the page is copied.
            IndexSearcher searcher = new IndexSearcher(DirectoryReader.Open(FSDirectory.Open(new DirectoryInfo(SearchConfiguration.Instance().PostIndexDirectory))));

            TopDocs hits;
            // Lucene must collect every hit up to the end of the requested page, so page 3 with
            // size 20 collects 60; Max keeps the count at least 1.
            int topCount = Math.Max(1, query.PageIndex * query.PageSize);
            if (query.SortBy != FullTextQueryPhotosSortBy.Empty)
            {
                // Any SortBy other than Empty orders by LastUpdatedDate as a string in reverse,
                // which is newest first because DateTools date strings sort chronologically; Empty
                // keeps relevance order.
                Lucene.Net.Search.Sort sort = new Lucene.Net.Search.Sort(new SortField(PostIndexFields.LastUpdatedDate, SortFieldType.STRING, true));
                if (query.SortBy == FullTextQueryPhotosSortBy.NewestFirst)
                    sort = new Lucene.Net.Search.Sort(new SortField(PostIndexFields.LastUpdatedDate, SortFieldType.STRING, true));
                hits = searcher.Search(booleanQuery, null, topCount, sort);
            }
            else
                hits = searcher.Search(booleanQuery, topCount);
            SearchResultDataSet<Photo> results = new SearchResultDataSet<Photo>();
            // PageIndex is 1-based: with 45 hits, page 3 of size 20 gives start 40 and an end
            // clamped from 60 to 45.
            int start = (query.PageIndex - 1) * query.PageSize;
            int end = start + query.PageSize;
            if (end > hits.ScoreDocs.Length)
                end = hits.ScoreDocs.Length;
            Highlighter highlighter = null;
            // Highlighting re-parses the keyword against Subject and Body with StandardAnalyzer,
            // separately from the ThesaurusAnalyzer used for matching; matches are wrapped in a
            // red font tag and the text is cut into fragments of about 50 characters.
            StandardAnalyzer analyzer = new StandardAnalyzer(LuceneVersion.LUCENE_48);
            if (!string.IsNullOrEmpty(query.Keyword))
            {
                MultiFieldQueryParser siteTagQueryParser = new MultiFieldQueryParser(LuceneVersion.LUCENE_48, new string[] { PostIndexFields.Subject, PostIndexFields.Body }, analyzer);
                Query q = siteTagQueryParser.Parse(query.Keyword);
                QueryParser queryParser = new QueryParser(LuceneVersion.LUCENE_48, PostIndexFields.Body, new ThesaurusAnalyzer());
                highlighter = new Highlighter(new SimpleHTMLFormatter("<font color=\"#c60a00\">", "</font>"),
                    new QueryScorer(q));
                highlighter.TextFragmenter = new SimpleFragmenter(50);
            }
            for (int i = start; i < end; i++)
            {
                // Only the hits of the requested page are converted; hits collected for earlier
                // pages are skipped.
                Photo post = ConvertDocumentToPhoto(searcher.Doc(hits.ScoreDocs[i].Doc));
                if (!string.IsNullOrEmpty(query.Keyword))
                {
                    string text = post.Body;
                    TokenStream tokenStream = analyzer.GetTokenStream(PostIndexFields.Body, new StringReader(text));
                    //result is were we save the text with the highlight made
                    string result = highlighter.GetBestFragments(tokenStream, text, MaxNumFragmentsRequired, FragmentSeparator);
                    if (!string.IsNullOrEmpty(result))
                        post.Body = result;
                    else
                        post.Body = HtmlUtils.TrimHtml(post.Body, 100);
                    text = post.Subject;
                    tokenStream = analyzer.GetTokenStream(PostIndexFields.Subject, new StringReader(text));
                    //result is were we save the text with the highlight made
                    result = highlighter.GetBestFragments(tokenStream, text, MaxNumFragmentsRequired, FragmentSeparator);
                    // The subject is replaced only when it contains a highlighted match; otherwise
                    // it keeps its stored text.
                    if (!string.IsNullOrEmpty(result))
                        post.Subject = result;
                }
                results.Records.Add(post);
            }
            searcher.IndexReader.Dispose();
            // TotalHits counts every matching document, not just those on this page, so callers
            // can compute page counts.
            results.TotalRecords = hits.TotalHits;
            DateTime endDate = DateTime.Now;
            // A tick is 100 nanoseconds, so dividing the difference by 10,000,000 gives seconds:
            // 2,500,000 ticks is 0.25.
            results.SearchDuration = (double)(endDate.Ticks - startDate.Ticks) / 10000000;
            results.PageIndex = query.PageIndex;
            results.PageSize = query.PageSize;
            return results;
        }

        /// <summary>
        /// Rebuilds a Photo from stored index fields only. int.TryParse and bool.TryParse yield 0
        /// or false when a field is missing or malformed, so such values become 0 or false rather
        /// than errors.
        /// </summary>
        private static Photo ConvertDocumentToPhoto(Document doc)
        {
            Photo post = new Photo();
            int userID = 0;
            int.TryParse(doc.Get(PostIndexFields.UserID), out userID);
            post.OwnerUserID = userID;
            post.Author = doc.Get(PostIndexFields.Author);
            int threadID;
            int.TryParse(doc.Get(PostIndexFields.ThreadID), out threadID);
            post.ThreadID = threadID;
            post.Subject = doc.Get(PostIndexFields.Subject);
            post.Body = doc.Get(PostIndexFields.Body);
            int photoCategoryID;
            int.TryParse(doc.Get(PostIndexFields.UserCategoryID), out photoCategoryID);
            post.UserCategoryID = photoCategoryID;
            int siteCategoryID;
            int.TryParse(doc.Get(PostIndexFields.SiteCategoryID), out siteCategoryID);
            post.SiteCategoryID = siteCategoryID;

            // Tags is multi-valued; each stored value becomes a UserTag carrying only its name,
            // and UserTags is an empty list when there are none.
            string[] tagNames = doc.GetValues(PostIndexFields.Tags);
          
            post.UserTags = new List<UserTag>();
            if (tagNames != null && tagNames.Length > 0)
            {
                foreach (string tagName in tagNames)
                {
                    UserTag tag = new UserTag();
                    tag.TagName = tagName;
                    post.UserTags.Add(tag);
                }
            }

            bool isPublic;
            bool.TryParse(doc.Get(PostIndexFields.IsPublic), out isPublic);
            post.IsPublic = isPublic;
            int auditingStatus = (int)AuditingStatuses.Approved;
            int.TryParse(doc.Get(PostIndexFields.AuditingStatus), out auditingStatus);
            post.AuditingStatus = (AuditingStatuses)auditingStatus;
            bool isEssention;
            bool.TryParse(doc.Get(PostIndexFields.IsEssential), out isEssention);
            post.IsEssential = isEssention;
            // DateTools.StringToDate throws on a missing or malformed string; the exception is
            // swallowed, and the date keeps whatever value the new Photo already held.
            try
            {
                post.PostDate = DateTools.StringToDate(doc.Get(PostIndexFields.PostDate));
            }
            catch
            {
            }
            try
            {
                post.LastRepliedDate = DateTools.StringToDate(doc.Get(PostIndexFields.LastUpdatedDate));
            }
            catch
            {
            }
            return post;
        }
    }
}

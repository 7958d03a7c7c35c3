/*
 * Runs full-text searches over file threads in the post index with Lucene.Net and returns one page
 * of results. Search builds a BooleanQuery in which every clause is MUST: the file application ID
 * always, then optional filters for user, site category with or without descendants, public flag,
 * keywords, tags and author. It runs the query against the post index directory, reads only the
 * hits of the requested page, rebuilds each as a FileThread through ConvertDocumentToFileThread
 * and, when a keyword is present, replaces body and subject with highlighted fragments. Hit count,
 * duration and paging are then copied onto the result.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Lucene.Net.Analysis;
using Lucene.Net.Documents;
using Lucene.Net.Index;
using Lucene.Net.Search;
using Lucene.Net.Util;
using Lucene.Net.QueryParsers;
using Lucene.Net.Analysis.Standard;
using Lucene.Net.Highlight;
using System.IO;
using DalroNia.Common;
using DalroNia.Application;
using DalroNia.Configuration;
using DalroNia.File;

namespace DalroNia.LuceneSearch
{
    public static class FileSearch
    {
        /// <summary>
        /// Passed to GetBestFragments for both the body and the subject.
        /// </summary>
        private static readonly int MaxNumFragmentsRequired = 2;
        private static readonly string FragmentSeparator = "...";

        public static SearchResultDataSet<FileThread> Search(FileThreadFullTextQuery query)
        {
            // Start time for SearchDuration.
            DateTime start = DateTime.Now;
            BooleanQuery oQuery = new BooleanQuery();


            // Restricts hits to documents indexed under the file application ID, so documents of
            // other applications in the same index are excluded.
            Term applicationIDQueryTerm = new Term(PostIndexFields.ApplicationID, ApplicationIDs.Instance().File().ToString());
            Query applicationIDQuery = new TermQuery(applicationIDQueryTerm);
            oQuery.Add(applicationIDQuery, BooleanClause.Occur.MUST);

            // A zero or negative UserID adds no user filter; the same holds for SiteCategoryID
            // below.
            if (query.UserID > 0)
            {
                Term userIDQuertTerm = new Term(PostIndexFields.UserID, query.UserID.ToString());
                Query userIDQuery = new TermQuery(userIDQuertTerm);
                oQuery.Add(userIDQuery, BooleanClause.Occur.MUST);
            }
            if (query.SiteCategoryID > 0)
            {
                // With descendants, the category and all child IDs are joined by spaces and parsed
                // on SiteCategoryID; the parser's default operator is OR, so category 5 with
                // children 8 and 9 gives "5 8 9" and matches any of the three.
                if (query.IncludeSiteCategoryDescendant)
                {
                    Analyzer analyzer = new WhitespaceAnalyzer();
                    QueryParser parser = new QueryParser(PostIndexFields.SiteCategoryID, analyzer);
                    var allCategories = SiteCategories.Instance(ApplicationIDs.Instance().File()).GetAllChilds(query.SiteCategoryID);
                    StringBuilder t = new StringBuilder();
                    t.Append(query.SiteCategoryID.ToString());
                    if (allCategories != null)
                    {
                        foreach (var item in allCategories)
                        {
                            t.Append(" " + item.CategoryID);
                        }
                    }
                    Query subQuery = parser.Parse(t.ToString());
                    oQuery.Add(subQuery, BooleanClause.Occur.MUST);
                }
                else
                {
                    Term siteCategoryIDQueryTerm = new Term(PostIndexFields.SiteCategoryID, query.SiteCategoryID.ToString());
                    Query siteCategoryIDQuery = new TermQuery(siteCategoryIDQueryTerm);
                    oQuery.Add(siteCategoryIDQuery, BooleanClause.Occur.MUST);
                }
            }

            // Matches only documents whose IsPublic field holds the term "true".
            if (query.IsPublicFilter)
            {
                Term isPublicQueryTerm = new Term(PostIndexFields.IsPublic, "true");
                Query isPublicQuery = new TermQuery(isPublicQueryTerm);
                oQuery.Add(isPublicQuery, BooleanClause.Occur.MUST);
            }

            Query keywordQuery = null;
            if (!string.IsNullOrEmpty(query.Keyword))
            {
                // The scrubbed keyword is written back to the query, so highlighting later uses it
                // too; if scrubbing empties it, no keyword clause is added and no highlighting
                // happens.
                query.Keyword = StringUtilsForLucene.LuceneKeywordsScrubber(query.Keyword);
                if (!string.IsNullOrEmpty(query.Keyword))
                {
                    string[] fields = new string[] {
                    PostIndexFields.Subject, PostIndexFields.Body, PostIndexFields.Tags, PostIndexFields.UserCategoryName, PostIndexFields.Author
                };
                    //关键词查询为多字段查询
                    MultiFieldQueryParser keywordQueryParser = new MultiFieldQueryParser(fields, new DalroNia.LuceneSearch.Analysis.ThesaurusAnalyzer());
                    keywordQueryParser.SetLowercaseExpandedTerms(true);
                    keywordQueryParser.SetDefaultOperator(QueryParser.OR_OPERATOR);
                    // Keywords starting with a letter or digit are lowercased and get a trailing
                    // "*" so the last term matches as a prefix, e.g. "Report" becomes "report*";
                    // other keywords are parsed as given.
                    if (StringUtilsForLucene.StartsWithLetterOrDigit(query.Keyword))
                        keywordQuery = keywordQueryParser.Parse(query.Keyword.ToLower() + "*");//带前缀查询
                    else
                        keywordQuery = keywordQueryParser.Parse(query.Keyword);
                    oQuery.Add(keywordQuery, BooleanClause.Occur.MUST);
                }
            }
            if (query.TagNames != null)
            {
                // Tags are joined by spaces and scrubbed as one string before parsing on
                // TagKeywords; an empty TagNames array adds no clause.
                string tagNames = string.Join(" ", query.TagNames);
                tagNames = StringUtilsForLucene.LuceneKeywordsScrubber(tagNames);
                if (!string.IsNullOrEmpty(tagNames))
                {
                    QueryParser tagKeywordsQueryParser = new QueryParser(PostIndexFields.TagKeywords, new DalroNia.LuceneSearch.Analysis.ThesaurusAnalyzer());
                    oQuery.Add(tagKeywordsQueryParser.Parse(tagNames), BooleanClause.Occur.MUST);
                }
            }
            if (!string.IsNullOrEmpty(query.Author))
            {
                query.Author = StringUtilsForLucene.LuceneKeywordsScrubber(query.Author);
                if (!string.IsNullOrEmpty(query.Author))
                {
                    // WhitespaceAnalyzer splits the author only at spaces and does not lowercase
                    // it.
                    QueryParser queryParser = new QueryParser(PostIndexFields.Author, new WhitespaceAnalyzer());
                    oQuery.Add(queryParser.Parse(query.Author), BooleanClause.Occur.MUST);
                }
            }

            // A new searcher is opened on each call and closed after the page has been read.
            IndexSearcher searcher = new IndexSearcher(SearchConfiguration.Instance().PostIndexDirectory);

            Hits hits;
            // Any sort other than Relevance orders by LastUpdatedDate with the reverse flag set,
            // newest first; Relevance uses Lucene's score order.
            if (query.SortBy != FullTextQueryFileThreadsSortBy.Relevance)
            {
                Sort sort = new Sort(PostIndexFields.LastUpdatedDate, true);
                if (query.SortBy == FullTextQueryFileThreadsSortBy.LastModified)
                    sort = new Sort(PostIndexFields.LastUpdatedDate, true);
                hits = searcher.Search(oQuery, sort);
            }
            else
                hits = searcher.Search(oQuery);

            SearchResultDataSet<FileThread> result = new SearchResultDataSet<FileThread>();
            // PageIndex is 1-based: page 3 of size 10 reads hits 20 to 29; endIndex is clamped to
            // the hit count, so with 25 hits it reads 20 to 24, and a page past the end reads
            // nothing.
            int startIndex = (query.PageIndex - 1) * query.PageSize;
            int endIndex = startIndex + query.PageSize;
            if (endIndex > hits.Length())
                endIndex = hits.Length();

            Highlighter highlighter = null;
            // Highlighting uses StandardAnalyzer, not the thesaurus analyzer used for matching,
            // and its query covers only Subject and Body.
            Analyzer highlightAnalyzer = new StandardAnalyzer();
            if (!string.IsNullOrEmpty(query.Keyword))
            {
                // Get 2 best fragments and seperate with a "..."
                string[] fields = new string[] { PostIndexFields.Subject,PostIndexFields.Body};
                MultiFieldQueryParser highlightParser = new MultiFieldQueryParser(fields,
                    highlightAnalyzer);
                Query scorer = highlightParser.Parse(query.Keyword);

                // Matched terms are wrapped in a coloured font tag, and SimpleFragmenter(50)
                // splits text into fragments of about 50 characters.
                highlighter = new Highlighter(new SimpleHTMLFormatter("<font color=\"#c60a00\">", "</font>"),
                    new QueryScorer(scorer));
                highlighter.SetTextFragmenter(new SimpleFragmenter(50));
            }

            for (int i = startIndex; i < endIndex; i++)
            {
                FileThread file = ConvertDocumentToFileThread(hits.Doc(i));
                if (!string.IsNullOrEmpty(query.Keyword))
                {
                    string content = file.Body;
                    TokenStream tokenStream = highlightAnalyzer.TokenStream(PostIndexFields.Body, new StringReader(content));
                    string fragments = highlighter.GetBestFragments(tokenStream, content, MaxNumFragmentsRequired, FragmentSeparator);
                    // When no body fragment matches, the body falls back to HtmlUtils.TrimHtml
                    // with length 100; a subject with no matching fragment stays as stored.
                    if (!string.IsNullOrEmpty(fragments))
                        file.Body = fragments;
                    else
                        file.Body = DalroNia.Utils.HtmlUtils.TrimHtml(file.Body, 100);

                    string subject = file.Subject;
                    tokenStream = highlightAnalyzer.TokenStream(PostIndexFields.Subject, new StringReader(subject));
                    string subjectfragment = highlighter.GetBestFragments(tokenStream, subject, MaxNumFragmentsRequired, FragmentSeparator);
                    if (!string.IsNullOrEmpty(subjectfragment))
                        file.Subject = subjectfragment;

                }
                result.Records.Add(file);
            }
            searcher.Close();

            // TotalRecords counts every hit, not only those on this page.
            result.TotalRecords = hits.Length();
            DateTime end = DateTime.Now;
            // A tick is 100 ns, so dividing the difference by 10,000,000 gives seconds; e.g.
            // 2,500,000 ticks is 0.25.
            result.SearchDuration = System.Convert.ToSingle((end.Ticks - start.Ticks) / 10000000.0);
            result.PageIndex = query.PageIndex;
            result.PageSize = query.PageSize;

            return result;
        }


        /// <summary>
        /// Rebuilds a FileThread from stored index fields; a missing or unparsable number becomes 0
        /// and a boolean becomes false, because TryParse writes the default value on failure.
        /// </summary>
        private static FileThread ConvertDocumentToFileThread(Document doc)
        {
            FileThread post = new FileThread();
            int ownerUserID;
            int.TryParse(doc.Get(PostIndexFields.UserID), out ownerUserID);
            post.OwnerUserID = ownerUserID;
            post.Author = doc.Get(PostIndexFields.Author);

            int threadID;
            int.TryParse(doc.Get(PostIndexFields.ThreadID), out threadID);
            post.ThreadID = threadID;

            post.Subject = doc.Get(PostIndexFields.Subject);
            post.Body = doc.Get(PostIndexFields.Body);
            int userCategoryID;
            int.TryParse(doc.Get(PostIndexFields.UserCategoryID), out userCategoryID);
            post.UserCategoryID = userCategoryID;

            int categoryID;
            int.TryParse(doc.Get(PostIndexFields.SiteCategoryID), out categoryID);
            post.SiteCategoryID = categoryID;
            // Tags is multi-valued; each value becomes a UserTag with only its name set, and
            // UserTags is an empty list when there are none.
            String[] tagArray = doc.GetValues(PostIndexFields.Tags);

            post.UserTags = new List<UserTag>();
            if (tagArray != null && tagArray.Length > 0)
            {
                foreach (string tagName in tagArray)
                {
                    UserTag tag = new UserTag();
                    tag.TagName = tagName;
                    post.UserTags.Add(tag);
                }
            }
            bool isPublic = false;
            bool.TryParse(doc.Get(PostIndexFields.IsPublic), out isPublic);
            post.IsPublic = isPublic;
            // TryParse sets auditingStatus to 0 when the field is missing or unparsable, and that
            // number is cast to AuditingStatuses.
            int auditingStatus = ((int)AuditingStatuses.Allowed);
            int.TryParse(doc.Get(PostIndexFields.AuditingStatus), out auditingStatus);
            post.AuditingStatus = ((AuditingStatuses)auditingStatus);

            bool isEssential = false;
            bool.TryParse(doc.Get(PostIndexFields.IsEssential), out isEssential);
            post.IsEssential = isEssential;
            // A date that fails to parse is swallowed, leaving PostDate as the new FileThread set
            // it.
            try
            {
                post.PostDate = DateTools.StringToDate(doc.Get(PostIndexFields.PostDate));
            }
            catch { }
            try
            {
                // LastRepliedDate is filled from the LastUpdatedDate field, in the same way.
                post.LastRepliedDate = DateTools.StringToDate(doc.Get(PostIndexFields.LastUpdatedDate));
            }
            catch { }
            return post;
        }
    }
}

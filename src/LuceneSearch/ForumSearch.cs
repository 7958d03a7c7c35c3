/*
 * Runs a Lucene full-text search over indexed forum posts and returns one page of results with
 * keyword highlighting. Search combines required clauses into one BooleanQuery: application, club,
 * user, section (optionally with its descendant sections), keyword, tag keywords and author. It
 * opens an IndexSearcher on the configured post index, sorts newest first by post date or last
 * updated date, and turns the requested page of hits into PostSearchItem objects through
 * ConvertDocumentToPostSearchItem. When a keyword remains after scrubbing, body and subject are
 * replaced with HTML-highlighted fragments. Search also writes the scrubbed Keyword and Author
 * back into the caller's query object.
 */
using System;
using System.Linq;
using System.Text;
using Lucene.Net.Search;
using Lucene.Net.Index;
using Lucene.Net.Documents;
using System.IO;
using Lucene.Net.QueryParsers;
using Lucene.Net.Highlight;
using Fragmenter = Lucene.Net.Highlight.Fragmenter;
using Lucene.Net.Analysis;
using Lucene.Net.Analysis.Standard;
using DalroNia.LuceneSearch.Analysis;
using BearData.Lucene.Util;
using DalroNia.Configuration;
using DalroNia.Common;

namespace DalroNia.LuceneSearch
{
    public static class ForumSearch
    {
        /// <summary>
        /// Highest number of highlighted fragments kept per field, joined by FragmentSeparator.
        /// </summary>
        private static readonly int MaxNumFragmentsRequired = 2;
        private static readonly string FragmentSeparator = "...";

        public static SearchResultDataSet<PostSearchItem> Search(Forum.ForumPostFullTextQuery query)
        {
            DateTime startTime = DateTime.Now;
            BooleanQuery sectionQuery;
            // Every search must match the forum application ID, so posts indexed for other
            // applications never appear. ConvertDocumentToPostSearchItem stamps the same ID on
            // each item.
            Term applicationIDTerm = new Term(PostIndexFields.ApplicationID, DalroNia.Forum.ApplicationIDsExtensions.Forum(DalroNia.Configuration.ApplicationIDs.Instance()).ToString());
            Query applicationIDQuery = new TermQuery(applicationIDTerm);

            BooleanQuery booleanQuery = new BooleanQuery();
            booleanQuery.Add(applicationIDQuery, BooleanClause.Occur.MUST);


            #region Query

            // A ClubID, UserID or SectionID of zero or less means no filter on that field.
            if (query.ClubID > 0)
            {
                Term termClubID = new Term(PostIndexFields.ClubID, query.ClubID.ToString());
                Query queryClubID = new TermQuery(termClubID);
                booleanQuery.Add(queryClubID, BooleanClause.Occur.MUST);
            }

            if (query.UserID > 0)
            {
                Term termUserID = new Term(PostIndexFields.UserID, query.UserID.ToString());
                Query queryUserID = new TermQuery(termUserID);
                booleanQuery.Add(queryUserID, BooleanClause.Occur.MUST);
            }

            if (query.SectionID > 0)
            {
                Query sectionIDQuery;
                if (query.IncludeSectionDescendant)
                {
                    // The section IDs are joined with spaces, split by the WhitespaceAnalyzer and
                    // combined with the parser's default OR. For example, section 5 with children
                    // 7 and 9 gives "5 7 9", which matches a post in any of the three. A null
                    // child list leaves only the section itself.
                    QueryParser sectionParser = new QueryParser(PostIndexFields.SectionID, new WhitespaceAnalyzer());
                    var childSections = Forum.ForumSections.GetAllChilds(query.SectionID);
                    StringBuilder sb = new StringBuilder();
                    sb.Append(query.SectionID.ToString());
                    if (childSections != null)
                    {
                        foreach (var child in childSections)
                        {
                            sb.Append(" " + child.SectionID);
                        }
                    }
                    sectionIDQuery = sectionParser.Parse(sb.ToString()) ;
                    booleanQuery.Add(sectionIDQuery,BooleanClause.Occur.MUST);

                }
                else
                {
                    Term sectionIDTerm = new Term(PostIndexFields.SectionID, query.SectionID.ToString());
                    sectionIDQuery = new TermQuery(sectionIDTerm);
                    booleanQuery.Add(sectionIDQuery, BooleanClause.Occur.MUST);
                }
            }

            Query keywordQuery = null;
            if (!string.IsNullOrEmpty(query.Keyword))
            {
                // The scrubbed keyword is stored back into query.Keyword, so the highlighter and
                // the checks at the page loop see the same text. If scrubbing empties it, no
                // keyword clause is added and highlighting is skipped.
                query.Keyword = StringUtilsForLucene.LuceneKeywordsScrubber(query.Keyword);
                if (!string.IsNullOrEmpty(query.Keyword))
                {
                    string[] multiFieldNames = new string[] {
                        PostIndexFields.Subject,
                        PostIndexFields.Body,
                        PostIndexFields.Tags,
                        PostIndexFields.Author
                    };
                    MultiFieldQueryParser multiFieldQueryParser = new MultiFieldQueryParser(multiFieldNames, new ThesaurusAnalyzer());
                    // Lowercasing expanded terms keeps the appended wildcard prefix in line with
                    // the lowercased index terms.
                    multiFieldQueryParser.SetLowercaseExpandedTerms(true);
                    multiFieldQueryParser.SetDefaultOperator(QueryParser.OR_OPERATOR);
                    // A keyword starting with a letter or digit is lowercased and gets a trailing
                    // "*", which makes its last word a prefix match. For example, "Lucene Net" is
                    // parsed as "lucene net*". Words are ORed across subject, body, tags and
                    // author, but the keyword clause as a whole is required.
                    if (StringUtilsForLucene.StartsWithLetterOrDigit(query.Keyword))
                        keywordQuery = multiFieldQueryParser.Parse(query.Keyword.ToLower() + "*");
                    else
                        keywordQuery = multiFieldQueryParser.Parse(query.Keyword);

                    booleanQuery.Add(keywordQuery, BooleanClause.Occur.MUST);
                }
            }
            if (query.TagNames != null)
            {
                // Tag names are joined with spaces and parsed against the tag keyword field with
                // the parser's default OR, so a post needs at least one of them. A null TagNames
                // adds no clause.
                string strKeywrods = string.Join(" ", query.TagNames);

                strKeywrods = StringUtilsForLucene.LuceneKeywordsScrubber(strKeywrods);
                if (!string.IsNullOrEmpty(strKeywrods))
                {
                    Query tagKeywords = new QueryParser(PostIndexFields.TagKeywords, new ThesaurusAnalyzer()).Parse(strKeywrods);
                    booleanQuery.Add(tagKeywords, BooleanClause.Occur.MUST);
                }
            }

            if (!string.IsNullOrEmpty(query.Author))
            {
                query.Author = StringUtilsForLucene.LuceneKeywordsScrubber(query.Author);
                if (!string.IsNullOrEmpty(query.Author))
                {
                    // The WhitespaceAnalyzer does not lowercase, so the author text is matched
                    // with its case as given.
                    Query authorQuery = new QueryParser(PostIndexFields.Author, new WhitespaceAnalyzer()).Parse(query.Author);
                    booleanQuery.Add(authorQuery, BooleanClause.Occur.MUST);
                }
            }
            #endregion

            IndexSearcher indexSearch = new IndexSearcher(SearchConfiguration.Instance().PostIndexDirectory);

            Hits hits;
            // Any sort choice other than PostDate orders by LastUpdatedDate, newest first.
            if (query.SortBy != Forum.FullTextQueryForumPostsSortBy.PostDate)
            {
                Sort sort = new Sort(PostIndexFields.LastUpdatedDate, true);
                if (query.SortBy == Forum.FullTextQueryForumPostsSortBy.LastRepliedDate)
                    sort = new Sort(PostIndexFields.LastUpdatedDate, true);
                hits = indexSearch.Search(booleanQuery, sort);
            }
            else
                hits = indexSearch.Search(booleanQuery, new Sort(PostIndexFields.PostDate, true));

            SearchResultDataSet<PostSearchItem> result = new SearchResultDataSet<PostSearchItem>();
            // PageIndex is 1-based. For example, PageIndex 3 with PageSize 10 gives start 20 and
            // end 30. With 25 hits, end is clamped to 25 and the page holds 5 items. A start past
            // the last hit gives an empty page.
            int start = (query.PageIndex - 1) * query.PageSize;
            int end = start + query.PageSize;
            if (end > hits.Length()) end = hits.Length();

            Highlighter highlighter = null;
            var analyzer = new StandardAnalyzer();

            // This repeats the keyword check after scrubbing, so highlighter is non-null exactly
            // when the loop below uses it.
            if (!string.IsNullOrEmpty(query.Keyword))
            {
                // The highlight query uses only subject and body with a StandardAnalyzer, and it
                // parses the keyword without the "*" suffix that the search query added.
                var multiFieldQueryParser = new MultiFieldQueryParser(new string[] { PostIndexFields.Subject, PostIndexFields.Body }, analyzer);
                var queryForHighlighter = multiFieldQueryParser.Parse(query.Keyword);

                highlighter = new
                    Highlighter(new SimpleHTMLFormatter(
                                    string.Format("<{0} {1}=\"{2}\">", "font", "color", "#c60a00"),
                                    string.Format("</{0}>", "font")),
                            new QueryScorer(queryForHighlighter));
                // Text is split into fragments of about 50 characters. The highlighter picks the
                // best-scoring ones and wraps matched terms in a red font tag.
                highlighter.SetTextFragmenter(new SimpleFragmenter(50));
            }

            for (int i = start; i < end; i++)
            {
                PostSearchItem item = ConvertDocumentToPostSearchItem(hits.Doc(i));
                if (!string.IsNullOrEmpty(query.Keyword))
                {
                    string body = item.Body;
                    TokenStream tokenStream = analyzer.TokenStream(PostIndexFields.Body, new StringReader(body));
                    // If no fragment scores, the body falls back to TrimHtml with a length of 100.
                    // This keeps results short even when the keyword matched only in tags or
                    // author.
                    string result2 = highlighter.GetBestFragments(tokenStream, body, MaxNumFragmentsRequired, FragmentSeparator);
                    if (!string.IsNullOrEmpty(result2))
                        item.Body = result2;
                    else
                        item.Body = Utils.HtmlUtils.TrimHtml(item.Body, 100);

                    string subject = item.Subject;
                    tokenStream = analyzer.TokenStream(PostIndexFields.Subject, new StringReader(subject));
                    // The subject keeps its stored text when nothing in it is highlighted.
                    string subjectHighlight = highlighter.GetBestFragments(tokenStream, subject, MaxNumFragmentsRequired, FragmentSeparator);
                    if (!string.IsNullOrEmpty(subjectHighlight))
                        item.Subject = subjectHighlight;

                }

                result.Records.Add(item);
            }
            indexSearch.Close();

            // TotalRecords is the full match count, not the number of records on this page.
            result.TotalRecords = hits.Length();

            DateTime endTime = DateTime.Now;
            // A tick is 100 nanoseconds, so dividing by 10,000,000 gives seconds. For example,
            // 2,500,000 ticks gives 0.25.
            result.SearchDuration = (endTime.Ticks - startTime.Ticks) / 10000000.0f;
            result.PageIndex = query.PageIndex;
            result.PageSize = query.PageSize;
            return result;
        }

        /// <summary>
        /// 转换为搜索结果的实体类
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        private static PostSearchItem ConvertDocumentToPostSearchItem(Document doc)
        {
            // Copies stored fields into a PostSearchItem. TryParse overwrites its out value on
            // failure, so a missing or unparsable numeric field becomes 0 and a boolean field
            // becomes false, whatever the initial value was.
            PostSearchItem i = new PostSearchItem();

            i.ApplicationID = DalroNia.Forum.ApplicationIDsExtensions.Forum(DalroNia.Configuration.ApplicationIDs.Instance());
            int userID = 0;
            int.TryParse(doc.Get(PostIndexFields.UserID), out userID);
            i.UserID = userID;

            int clubID = 0;
            int.TryParse(doc.Get(PostIndexFields.ClubID), out clubID);
            i.ClubID = clubID;

            int sectionID = 0;
            int.TryParse(doc.Get(PostIndexFields.SectionID), out sectionID);
            i.SectionID = sectionID;

            i.SectionName = doc.Get(PostIndexFields.SectionName);

            int threadID = 0;
            int.TryParse(doc.Get(PostIndexFields.ThreadID), out threadID);
            i.ThreadID = threadID;

            int postID = 0;
            int.TryParse(doc.Get(PostIndexFields.PostID), out postID);
            i.PostID = postID;

            i.Author = doc.Get(PostIndexFields.Author);

            i.Subject = doc.Get(PostIndexFields.Subject);

            i.Body = doc.Get(PostIndexFields.Body);

            // GetValues returns every stored value of the multi-valued tags field.
            i.Tags = doc.GetValues(PostIndexFields.Tags);

            bool isPublic = false;
            bool.TryParse(doc.Get(PostIndexFields.IsPublic), out isPublic);
            i.IsPublic = isPublic;
            int status = (int)AuditingStatuses.Normal;
            int.TryParse(doc.Get(PostIndexFields.AuditingStatus), out status);
            i.AuditingStatus = (AuditingStatuses)status;

            bool isEssential = false;
            bool.TryParse(doc.Get(PostIndexFields.IsEssential), out isEssential);
            i.IsEssential = isEssential;

            // A missing or malformed post date throws inside DateTools.StringToDate. The exception
            // is swallowed, so PostDate keeps whatever value PostSearchItem gave it.
            try
            {
                i.PostDate = DateTools.StringToDate(doc.Get(PostIndexFields.PostDate));
            }
            catch
            { }

            try
            {
                // LastUpdatedDate follows the same rule: a bad or absent value leaves the property
                // unset instead of failing the whole page.
                i.LastUpdatedDate = DateTools.StringToDate(doc.Get(PostIndexFields.LastUpdatedDate));
            }
            catch
            { }
            return i;
        }
    }
}

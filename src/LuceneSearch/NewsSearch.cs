/*
 * Runs a paged full-text search over the news posts in the post index and returns matching threads
 * with highlighted excerpts. Search builds one BooleanQuery in which every filter that is present
 * is a MUST clause: the news application ID, user, section (optionally with its child sections),
 * prefix, keyword, tags and author. It opens a reader on the configured index directory, collects
 * enough top hits to reach the requested page, and converts only that page's documents through
 * ConvertDocumentToNewsThread. When a keyword was given, a Highlighter replaces each thread's body
 * and title with the best matching fragments. The reader is disposed before the result set's
 * totals, timing and paging fields are filled in.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Lucene.Net.Search;
using Lucene.Net.Analysis.Standard;
using Lucene.Net.QueryParsers.Classic;
using Lucene.Net.Analysis.Core;
using Lucene.Net.Store;
using Lucene.Net.Util;
using DalroNia.News;
using DalroNia.Common;
using DalroNia.LuceneSearch.Analysis;
using Lucene.Net.Index;
using Lucene.Net.Analysis;
using DalroNia.Configuration;
using DalroNia.Application;
using Lucene.Net.Documents;
using Lucene.Net.Search.Highlight;
using System.IO;

namespace DalroNia.LuceneSearch
{
    public static class NewsSearch
    {
        /// <summary>
        /// Upper bound on how many fragments the highlighter joins into one excerpt for the body or
        /// the title.
        /// </summary>
        static readonly int MaxNumFragmentsRequired = 2;
        /// <summary>
        /// Placed between fragments when GetBestFragments joins more than one.
        /// </summary>
        static readonly String FragmentSeparator = "...";

        public static SearchResultDataSet<NewsThread> Search(NewsThreadFullTextQuery query)
        {
            var beginTime = DateTime.Now;

            BooleanQuery boolQuery = new BooleanQuery();

            // Restricts every search to documents indexed under the news application ID, so posts
            // from other applications in the shared index never match.
            Term appIdTerm = new Term(PostIndexFields.ApplicationID, ApplicationIDs.Instance().News().ToString());
            Lucene.Net.Search.Query appIdQuery = new TermQuery(appIdTerm);

            boolQuery.Add(appIdQuery, Occur.MUST);

            //userid
            if (query.UserID > 0)
            {
                Term userIDTerm = new Term(PostIndexFields.UserID, query.UserID.ToString());
                TermQuery userIDQuery = new TermQuery(userIDTerm);

                boolQuery.Add(userIDQuery, Occur.MUST);
            }

            //section id
            if (query.SectionID > 0)
            {
                // For a section with children 7 and 9 under section 5, the text "5 7 9" is parsed
                // with the parser's default OR operator, giving optional clauses that match any of
                // the three section IDs. The whole group is one MUST clause.
                if (query.IncludeSectionDescendant)
                {
                    var analyzer = new WhitespaceAnalyzer(LuceneVersion.LUCENE_48);
                    QueryParser qp = new QueryParser(LuceneVersion.LUCENE_48, PostIndexFields.SectionID, analyzer);

                    var subSections = NewsSections.GetAllChilds(query.SectionID);

                    StringBuilder sub_sectionIDs = new StringBuilder();
                    sub_sectionIDs.Append(query.SectionID.ToString());
                    // With no child sections only the parent ID is parsed, so this behaves like
                    // the exact-term branch.
                    if (subSections != null)
                    {
                        foreach (DalroNia.News.NewsSection section in subSections)
                        {
                            sub_sectionIDs.Append(" " + section.SectionID); 
                        }
                    }
                    
                    
                    Lucene.Net.Search.Query qq = qp.Parse(sub_sectionIDs.ToString());
                    boolQuery.Add(qq, Occur.MUST);
                    
                }
                else
                {
                    Term sectionTerm = new Term(PostIndexFields.SectionID, query.SectionID.ToString());
                    var sectionQuery = new TermQuery(sectionTerm);

                    boolQuery.Add(sectionQuery, Occur.MUST);
                }
            }

            //subjecyType or prefixid
            if (query.PrefixID > 0)
            {
                Term subjectTypeTerms = new Term(PostIndexFields.SubjectPrefixID, query.PrefixID.ToString());
                var subjectTypeQuery = new TermQuery(subjectTypeTerms);

                boolQuery.Add(subjectTypeQuery, Occur.MUST);
            }

            //keyword
            Lucene.Net.Search.Query keywordTermsQuery = null;
            if (!string.IsNullOrEmpty(query.Keyword))
            {
                // The scrubbed keyword is written back into the query object, and the highlighting
                // step later reads that scrubbed value.
                query.Keyword = StringUtilsForLucene.LuceneKeywordsScrubber(query.Keyword);
                if (!string.IsNullOrEmpty(query.Keyword))
                {
                    String[] fields = { PostIndexFields.Subject, PostIndexFields.Body, PostIndexFields.Tags ,PostIndexFields.Author};

                    MultiFieldQueryParser parser = new MultiFieldQueryParser(LuceneVersion.LUCENE_48, fields, new ThesaurusAnalyzer());

                    parser.LowercaseExpandedTerms = true;
                    parser.DefaultOperator = QueryParser.OR_OPERATOR; //or

                    // A keyword that begins with a letter or digit becomes a prefix search on its
                    // last word. For example, "Lucene net" becomes "lucene net*", which matches
                    // "lucene" or any term beginning with "net" in the subject, body, tags or
                    // author field. LowercaseExpandedTerms makes the wildcard part match
                    // lowercased index terms.
                    if (StringUtilsForLucene.StartsWithLetterOrDigit(query.Keyword))
                        keywordTermsQuery = parser.Parse(query.Keyword.ToLower() + "*");
                    else
                        keywordTermsQuery = parser.Parse(query.Keyword);

                    boolQuery.Add(keywordTermsQuery, Occur.MUST);
                }
            }



            //tags
            if (query.TagNames != null)
            {
                // All tag names are joined with spaces and scrubbed as one string. Because the
                // parser's default operator is OR, a thread with any one of the tags satisfies
                // this MUST clause.
                String tagKeywords = String.Join(" ", query.TagNames);
                tagKeywords = StringUtilsForLucene.LuceneKeywordsScrubber(tagKeywords);
                if (!string.IsNullOrEmpty(tagKeywords))
                {
                    var analyzer = new ThesaurusAnalyzer();
                    QueryParser tagQuery = new QueryParser(LuceneVersion.LUCENE_48, PostIndexFields.TagKeywords, analyzer);

                    boolQuery.Add(tagQuery.Parse(tagKeywords), Occur.MUST);
                }
            } 

            //author
            if (!string.IsNullOrEmpty(query.Author))
            {
                query.Author = StringUtilsForLucene.LuceneKeywordsScrubber(query.Author);
                if (!string.IsNullOrEmpty(query.Author))
                {
                    var analyzer = new WhitespaceAnalyzer(LuceneVersion.LUCENE_48);
                    QueryParser authorQuery = new QueryParser(LuceneVersion.LUCENE_48, PostIndexFields.Author, analyzer);

                    boolQuery.Add(authorQuery.Parse(query.Author), Occur.MUST);
                }
            }

            // A new reader is opened on every call. It must stay open until every Doc call in the
            // paging loop has run, and it is disposed after that loop.
            IndexSearcher indexSearcher = new IndexSearcher(DirectoryReader.Open(FSDirectory.Open(new DirectoryInfo(SearchConfiguration.Instance().PostIndexDirectory))));
            TopDocs hits;
            // Lucene only has to return the hits up to the end of the requested page. For example,
            // page 3 with page size 10 collects the top 30 hits, and the page is then sliced from
            // them.
            int topCount = Math.Max(1, query.PageIndex * query.PageSize);

            if (query.SortBy != 0)
            {
                // Sorts by the stored last-updated date as a string, in descending order, so the
                // newest threads come first. Dates written by DateTools sort correctly as strings.
                Sort sort = new Sort(new SortField(PostIndexFields.LastUpdatedDate, SortFieldType.STRING, true));
                if (query.SortBy == FullTextQueryNewsSortBy.ThreadLatest)
                    sort = new Sort(new SortField(PostIndexFields.LastUpdatedDate, SortFieldType.STRING, true));

                hits = indexSearcher.Search(boolQuery, null, topCount, sort);
            }
            else
                hits = indexSearcher.Search(boolQuery, topCount);

            var dataset = new SearchResultDataSet<NewsThread>();

            // Continuing the example, page 3 with page size 10 gives indices 20 through 29. The
            // end index is clipped when fewer hits came back, which leaves the last page short or
            // empty.
            var startIndex = (query.PageIndex - 1) * query.PageSize;
            var endIndex = startIndex + query.PageSize;
            if (endIndex > hits.ScoreDocs.Length)
                endIndex = hits.ScoreDocs.Length;

            Highlighter hh = null;
            var analyzer2 = new Lucene.Net.Analysis.Standard.StandardAnalyzer(LuceneVersion.LUCENE_48); 
            // The highlighter re-parses the keyword against only the subject and body with
            // StandardAnalyzer. The same analyzer tokenizes the stored text below, so terms in the
            // query and in the text line up.
            if (!string.IsNullOrEmpty(query.Keyword))
            { 
                String[] fields = { PostIndexFields.Subject, PostIndexFields.Body }; 
                MultiFieldQueryParser parser = new MultiFieldQueryParser(LuceneVersion.LUCENE_48, fields, analyzer2);
               
                var ss = parser.Parse(query.Keyword);

                QueryParser qp2 = new QueryParser(LuceneVersion.LUCENE_48, PostIndexFields.Body, new ThesaurusAnalyzer());
                hh = new Highlighter(new SimpleHTMLFormatter("<font color=\"#c60a00\">", "</font>"), new QueryScorer(ss));
                // Splits text into pieces of about 50 characters. The scorer then picks the best
                // of these to build the excerpt.
                hh.TextFragmenter = new SimpleFragmenter(50);
            }
                       

            for (int i = startIndex; i < endIndex; i++)
            {
                var thread = ConvertDocumentToNewsThread(indexSearcher.Doc(hits.ScoreDocs[i].Doc));

                if (!string.IsNullOrEmpty(query.Keyword))
                {
                    var textString = thread.Body;
                    var tokenStream = analyzer2.GetTokenStream(PostIndexFields.Body, new StringReader(textString));

                    // Up to two highlighted fragments are joined with "...". If nothing matched,
                    // the body falls back to a 100-character trimmed plain excerpt.
                    string bodyFragment = hh.GetBestFragments(tokenStream, textString, MaxNumFragmentsRequired, FragmentSeparator);

                    if (!string.IsNullOrEmpty(bodyFragment))
                        thread.Body = bodyFragment;
                    else
                        thread.Body = DalroNia.Utils.HtmlUtils.TrimHtml(thread.Body, 100);


                    var subjectString = thread.Title;                  
                    tokenStream = analyzer2.GetTokenStream(PostIndexFields.Subject, new StringReader(subjectString));
                    var subjectFragment = hh.GetBestFragments(tokenStream, subjectString, MaxNumFragmentsRequired, FragmentSeparator);

                    // The title keeps its stored text when no query term occurs in it.
                    if (!string.IsNullOrEmpty(subjectFragment))
                        thread.Title = subjectFragment;
                }

                dataset.Records.Add(thread);
            }

            indexSearcher.IndexReader.Dispose();

            // TotalHits counts every match in the index, not only the topCount hits that were
            // collected, so it can be used to compute the page count.
            dataset.TotalRecords = hits.TotalHits;
            var endTime = DateTime.Now;
            // DateTime ticks are 100-nanosecond units, so dividing by 10,000,000 gives the elapsed
            // time in seconds.
            dataset.SearchDuration = (endTime.Ticks - beginTime.Ticks) / 10000000f;

            dataset.PageIndex = query.PageIndex;
            dataset.PageSize = query.PageSize;

            return dataset;


        }



        /// <summary>
        /// Rebuilds a NewsThread from the stored fields of one index document. A numeric or boolean
        /// field that is missing or unparsable makes TryParse fail and leaves 0 or false.
        /// </summary>
        private static NewsThread ConvertDocumentToNewsThread(Document doc)
        {
            var post = new NewsThread();

            Int32 _userid;
            Int32.TryParse(doc.Get(PostIndexFields.UserID), out _userid);
            post.UserID = _userid;

            post.Contributor = doc.Get(PostIndexFields.Author);

            int _sectionID;
            Int32.TryParse(doc.Get(PostIndexFields.SectionID), out _sectionID);
            post.SectionID = _sectionID;

            int _threadid;
            Int32.TryParse(doc.Get(PostIndexFields.ThreadID), out _threadid);
            post.ThreadID = _threadid;

            post.Title = doc.Get(PostIndexFields.Subject);
            post.Body = doc.Get(PostIndexFields.Body);

            int _prefixid;
            Int32.TryParse(doc.Get(PostIndexFields.SubjectPrefixID), out _prefixid);
            post.PrefixID = _prefixid;

            // Each stored Tags value becomes an ApplicationTag carrying only its name. Tags is
            // always a non-null list, and it is empty when the document has no tags.
            var tags = doc.GetValues(PostIndexFields.Tags);
            post.Tags = new List<ApplicationTag>();
            if (tags != null && tags.Length > 0)
            {
                foreach (var tag in tags)
                {
                    var taginfo = new ApplicationTag();
                    taginfo.TagName = tag;
                    post.Tags.Add(taginfo);
                }
            }

            Int32 _auditingstatus;
            Int32.TryParse(doc.Get(PostIndexFields.AuditingStatus), out _auditingstatus);
            // The stored integer is cast directly to the enum, so 0 is used when the field is
            // absent.
            post.AuditingStatus = (AuditingStatuses)_auditingstatus;

            bool _isessential;
            Boolean.TryParse(doc.Get(PostIndexFields.IsEssential), out _isessential);
            post.IsEssential = _isessential;

            // StringToDate throws on a missing or malformed date. The empty catch leaves PostDate
            // at its default value, and the same applies to LastRepliedDate below.
            try
            {
                post.PostDate = DateTools.StringToDate(doc.Get(PostIndexFields.PostDate));
            }
            catch { }


            try
            {
                post.LastRepliedDate = DateTools.StringToDate(doc.Get(PostIndexFields.LastUpdatedDate));
            }
            catch { }

            return post;
        }

       
    }
}

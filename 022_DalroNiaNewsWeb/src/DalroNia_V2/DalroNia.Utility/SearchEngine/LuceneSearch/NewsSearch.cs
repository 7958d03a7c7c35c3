using System;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Lucene.Net.Search;
using Lucene.Net.Analysis.Standard;
using Lucene.Net.QueryParsers;
using DalroNia.News;
using DalroNia.Common;
using DalroNia.LuceneSearch.Analysis;
using Lucene.Net.Index;
using Lucene.Net.Analysis;
using DalroNia.Configuration;
using DalroNia.Application;
using Lucene.Net.Documents;
using Lucene.Net.Highlight;
using System.IO;

namespace DalroNia.LuceneSearch
{
    public static class NewsSearch
    {
        static readonly int MaxNumFragmentsRequired = 2;
        static readonly String FragmentSeparator = "...";

        public static SearchResultDataSet<NewsThread> Search(NewsThreadFullTextQuery query)
        {
            var beginTime = DateTime.Now;

            BooleanQuery boolQuery = new BooleanQuery();

            Term appIdTerm = new Term(PostIndexFields.ApplicationID, ApplicationIDs.Instance().News().ToString());
            Lucene.Net.Search.Query appIdQuery = new TermQuery(appIdTerm);

            boolQuery.Add(appIdQuery, BooleanClause.Occur.MUST);

            //userid
            if (query.UserID > 0)
            {
                Term userIDTerm = new Term(PostIndexFields.UserID, query.UserID.ToString());
                TermQuery userIDQuery = new TermQuery(userIDTerm);

                boolQuery.Add(userIDQuery, BooleanClause.Occur.MUST);
            }

            //section id
            if (query.SectionID > 0)
            {
                if (query.IncludeSectionDescendant)
                {
                    var analyzer = new WhitespaceAnalyzer();
                    QueryParser qp = new QueryParser(PostIndexFields.SectionID, analyzer);

                    var subSections = NewsSections.GetAllChilds(query.SectionID);

                    StringBuilder sub_sectionIDs = new StringBuilder();
                    sub_sectionIDs.Append(query.SectionID.ToString());
                    if (subSections != null)
                    {
                        foreach (DalroNia.News.NewsSection section in subSections)
                        {
                            sub_sectionIDs.Append(" " + section.SectionID); 
                        }
                    }
                    
                    
                    Lucene.Net.Search.Query qq = qp.Parse(sub_sectionIDs.ToString());
                    boolQuery.Add(qq, BooleanClause.Occur.MUST);
                    
                }
                else
                {
                    Term sectionTerm = new Term(PostIndexFields.SiteCategoryID, query.SectionID.ToString());
                    var sectionQuery = new TermQuery(sectionTerm);

                    boolQuery.Add(sectionQuery, BooleanClause.Occur.MUST);
                }
            }

            //subjecyType or prefixid
            if (query.PrefixID > 0)
            {
                Term subjectTypeTerms = new Term(PostIndexFields.SubjectPrefixID, query.PrefixID.ToString());
                var subjectTypeQuery = new TermQuery(subjectTypeTerms);

                boolQuery.Add(subjectTypeQuery, BooleanClause.Occur.MUST);
            }

            //keyword
            Lucene.Net.Search.Query keywordTermsQuery = null;
            if (!string.IsNullOrEmpty(query.Keyword))
            {
                query.Keyword = StringUtilsForLucene.LuceneKeywordsScrubber(query.Keyword);
                if (!string.IsNullOrEmpty(query.Keyword))
                {
                    String[] fields = { PostIndexFields.Subject, PostIndexFields.Body, PostIndexFields.Tags ,PostIndexFields.Author};

                    MultiFieldQueryParser parser = new MultiFieldQueryParser(fields, new ThesaurusAnalyzer());

                    parser.SetLowercaseExpandedTerms(true);
                    parser.SetDefaultOperator(QueryParser.OR_OPERATOR); //or

                    if (StringUtilsForLucene.StartsWithLetterOrDigit(query.Keyword))
                        keywordTermsQuery = parser.Parse(query.Keyword.ToLower() + "*");
                    else
                        keywordTermsQuery = parser.Parse(query.Keyword);

                    boolQuery.Add(keywordTermsQuery, BooleanClause.Occur.MUST);
                }
            }



            //tags
            if (query.TagNames != null)
            {
                String tagKeywords = String.Join(" ", query.TagNames);
                tagKeywords = StringUtilsForLucene.LuceneKeywordsScrubber(tagKeywords);
                if (!string.IsNullOrEmpty(tagKeywords))
                {
                    var analyzer = new ThesaurusAnalyzer();
                    QueryParser tagQuery = new QueryParser(PostIndexFields.TagKeywords, analyzer);

                    boolQuery.Add(tagQuery.Parse(tagKeywords), BooleanClause.Occur.MUST);
                }
            } 

            //author
            if (!string.IsNullOrEmpty(query.Author))
            {
                query.Author = StringUtilsForLucene.LuceneKeywordsScrubber(query.Author);
                if (!string.IsNullOrEmpty(query.Author))
                {
                    var analyzer = new WhitespaceAnalyzer();
                    QueryParser authorQuery = new QueryParser(PostIndexFields.Author, analyzer);

                    boolQuery.Add(authorQuery.Parse(query.Author), BooleanClause.Occur.MUST);
                }
            }

            IndexSearcher indexSearcher = new IndexSearcher(SearchConfiguration.Instance().PostIndexDirectory);
            Hits hits;

            if (query.SortBy != 0)
            {
                Sort sort = new Sort(PostIndexFields.LastUpdatedDate, true);
                if (query.SortBy == FullTextQueryNewsSortBy.ThreadLatest)
                    sort = new Sort(PostIndexFields.LastUpdatedDate, true);

                hits = indexSearcher.Search(boolQuery, sort);
            }
            else
                hits = indexSearcher.Search(boolQuery);

            var dataset = new SearchResultDataSet<NewsThread>();

            var startIndex = (query.PageIndex - 1) * query.PageSize;
            var endIndex = startIndex + query.PageSize;
            if (endIndex > hits.Length())
                endIndex = hits.Length();

            Highlighter hh = null;
            var analyzer2 = new Lucene.Net.Analysis.Standard.StandardAnalyzer(); 
            if (!string.IsNullOrEmpty(query.Keyword))
            { 
                String[] fields = { PostIndexFields.Subject, PostIndexFields.Body }; 
                MultiFieldQueryParser parser = new MultiFieldQueryParser(fields, analyzer2);
               
                var ss = parser.Parse(query.Keyword);

                QueryParser qp2 = new QueryParser(PostIndexFields.Body, new ThesaurusAnalyzer());
                hh = new Highlighter(new SimpleHTMLFormatter("<font color=\"#c60a00\">", "</font>"), new QueryScorer(ss));
                hh.SetTextFragmenter(new SimpleFragmenter(50));
            }
                       

            for (int i = startIndex; i < endIndex; i++)
            {
                var thread = ConvertDocumentToNewsThread(hits.Doc(i));

                if (!string.IsNullOrEmpty(query.Keyword))
                {
                    var textString = thread.Body;
                    var tokenStream = analyzer2.TokenStream(PostIndexFields.Body, new StringReader(textString));

                    string bodyFragment = hh.GetBestFragments(tokenStream, textString, MaxNumFragmentsRequired, FragmentSeparator);

                    if (!string.IsNullOrEmpty(bodyFragment))
                        thread.Body = bodyFragment;
                    else
                        thread.Body = DalroNia.Utils.HtmlUtils.TrimHtml(thread.Body, 100);


                    var subjectString = thread.Title;                  
                    tokenStream = analyzer2.TokenStream(PostIndexFields.Subject, new StringReader(subjectString));
                    var subjectFragment = hh.GetBestFragments(tokenStream, subjectString, MaxNumFragmentsRequired, FragmentSeparator);

                    if (!string.IsNullOrEmpty(subjectFragment))
                        thread.Title = subjectFragment;
                }

                dataset.Records.Add(thread);
            }

            indexSearcher.Close();

            dataset.TotalRecords = hits.Length();
            var endTime = DateTime.Now;
            dataset.SearchDuration = (endTime.Ticks - beginTime.Ticks) / 10000000f;

            dataset.PageIndex = query.PageIndex;
            dataset.PageSize = query.PageSize;

            return dataset;


        }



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
            post.AuditingStatus = (AuditingStatuses)_auditingstatus;

            bool _isessential;
            Boolean.TryParse(doc.Get(PostIndexFields.IsEssential), out _isessential);
            post.IsEssential = _isessential;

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

/*
 * Runs a full-text search for blog threads against the Lucene post index and returns one page of
 * results. Search builds a BooleanQuery in which each active filter is a MUST clause: the blog
 * application, user, site category, public flag, keyword, tags and author. It then collects the
 * top hits up to the end of the requested page and turns each hit on that page into a BlogThread
 * through ConvertDocumentToBlogThread. When a keyword is present, the subject and body are
 * replaced by highlighted fragments. The index reader is disposed before the result is returned
 * with the total hit count and the elapsed seconds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Lucene.Net.Analysis;
using Lucene.Net.Analysis.Standard;
using Lucene.Net.Documents;
using Lucene.Net.Index;
using Lucene.Net.Search;
using Lucene.Net.QueryParsers.Classic;
using Lucene.Net.Search.Highlight;
using Lucene.Net.Analysis.Core;
using Lucene.Net.Store;
using Lucene.Net.Util;
using DalroNia.LuceneSearch.Analysis;
using DalroNia.Common;
using DalroNia.Application;
using DalroNia.Blog;
using DalroNia.Configuration;
namespace DalroNia.LuceneSearch
{
    /// <summary>
    /// The class is stateless apart from its two highlighting constants. Each search opens and
    /// closes its own reader.
    /// </summary>
    public static class BlogSearch
    {
        /// <summary>
        /// 设置摘要highlight的最大片段数
        /// </summary>
        private static readonly int MaxNumFragmentsRequired = 2;
        /// <summary>
        ///  设置highlight摘要中每个片段之间的分隔符
        /// </summary>
        private static readonly string FragmentSeparator = "...";

        /// <summary>
        /// The query object is changed: the scrubbed Keyword and Author are written back onto it.
        /// </summary>
        public static SearchResultDataSet<BlogThread> Search(BlogThreadFullTextQuery query)
        {
            DateTime startTime = DateTime.Now;
            BooleanQuery bQuery = new BooleanQuery();

            // This clause keeps only documents whose ApplicationID field equals the blog
            // application's ID.
            Term term = new Term(PostIndexFields.ApplicationID, DalroNia.Configuration.ApplicationIDs.Instance().Blog().ToString());
            Query siteQuery = new TermQuery(term);
            bQuery.Add(siteQuery, Occur.MUST);
            //博文的搜索只支持单个用户名搜索
            if (query.UserID > 0)
            {
                // A UserID of 0 or less means no user filter.
                Term userTerm = new Term(PostIndexFields.UserID, query.UserID.ToString());
                Query userQuery = new TermQuery(userTerm);
                bQuery.Add(userQuery, Occur.MUST);
            }

            //站点分类ID
            if (query.SiteCategoryID > 0)
            {
                if (query.IncludeSiteCategoryDescendant)
                {
                    // The category and all of its descendants are joined by spaces and parsed on
                    // the SiteCategoryID field. The parser's default operator is OR, so a post in
                    // any of those categories matches. For example, category 5 with children 7 and
                    // 9 gives "5 7 9".
                    QueryParser parser = new QueryParser(LuceneVersion.LUCENE_48, PostIndexFields.SiteCategoryID, new WhitespaceAnalyzer(LuceneVersion.LUCENE_48));
                    List<SiteCategory> childs = SiteCategories.Instance(DalroNia.Configuration.ApplicationIDs.Instance().Blog()).GetAllChilds(query.SiteCategoryID, false);
                    StringBuilder siteCategoryIDs = new StringBuilder();
                    siteCategoryIDs.Append(query.SiteCategoryID.ToString());
                    if (childs != null)
                    {
                        foreach (SiteCategory category in childs)
                        {
                            siteCategoryIDs.Append(" " + category.CategoryID);
                        }
                    }
                    Query siteCategoryIDsQuery = parser.Parse(siteCategoryIDs.ToString());
                    bQuery.Add(siteCategoryIDsQuery, Occur.MUST);
                }
                else
                {
                    //只搜索指定的所属站点分类，不进查找子分类内容
                    Term blogCategoryTerm = new Term(PostIndexFields.SiteCategoryID, query.SiteCategoryID.ToString());
                    Query blogCategoryQuery = new TermQuery(blogCategoryTerm);
                    bQuery.Add(blogCategoryQuery, Occur.MUST);
                }
            }

            //指定用户的博文公开状态
            if (query.IsPublicFilter)
            {
                // Only documents indexed with IsPublic set to "true" pass this filter.
                Term publicTerm = new Term(PostIndexFields.IsPublic, "true");
                Query publicQuery = new TermQuery(publicTerm);
                bQuery.Add(publicQuery, Occur.MUST);
            }

            //搜索关键字
            Query queryKeyword = null;
            if (!string.IsNullOrEmpty(query.Keyword))
            {
                // Scrubbing can leave nothing. In that case no keyword clause is added and
                // highlighting is skipped later.
                query.Keyword = StringUtilsForLucene.LuceneKeywordsScrubber(query.Keyword);


                if (!string.IsNullOrEmpty(query.Keyword))
                {
                    string[] searchFields = new string[] { PostIndexFields.Subject
                    , PostIndexFields.Body
                    , PostIndexFields.Tags 
                    , PostIndexFields.UserCategoryName 
                    , PostIndexFields.Author                    
                    };

                    // The keyword is matched across subject, body, tags, user category name and
                    // author, using the thesaurus analyzer.
                    MultiFieldQueryParser parser = new MultiFieldQueryParser(LuceneVersion.LUCENE_48, searchFields, new ThesaurusAnalyzer());
                    //以小写匹配进行扩展匹配，因为在建立索引时使用的是discontinuous analyzer（21:28 2007-10-11）
                    parser.LowercaseExpandedTerms = true;
                    //以or匹配
                    parser.DefaultOperator = QueryParser.OR_OPERATOR;

                    //引操作符是否支持扩展符“*”时，也以它来完成所谓的前端精确匹配
                    if (StringUtilsForLucene.StartsWithLetterOrDigit(query.Keyword))
                        queryKeyword = parser.Parse(query.Keyword.ToLower() + "*");
                    else
                        queryKeyword = parser.Parse(query.Keyword);

                    bQuery.Add(queryKeyword, Occur.MUST);

                }
            }
            //搜索标签
            if (query.TagNames != null)
            {
                // Tag names are joined with spaces, for example ["a","b"] becomes "a b", and then
                // parsed on TagKeywords. An empty array joins to an empty string, and no clause is
                // added.
                string tagKeywords = string.Join(" ", query.TagNames);
                tagKeywords = StringUtilsForLucene.LuceneKeywordsScrubber(tagKeywords);

                if (!string.IsNullOrEmpty(tagKeywords))
                {
                    QueryParser tagParser = new QueryParser(LuceneVersion.LUCENE_48, PostIndexFields.TagKeywords, new ThesaurusAnalyzer());
                    bQuery.Add(tagParser.Parse(tagKeywords), Occur.MUST);
                }
            }

            //根据作者来搜索
            if (!string.IsNullOrEmpty(query.Author))
            {
                query.Author = StringUtilsForLucene.LuceneKeywordsScrubber(query.Author);
                if (!string.IsNullOrEmpty(query.Author))
                {
                    // The whitespace analyzer splits the author string only on spaces.
                    QueryParser authorParser = new QueryParser(LuceneVersion.LUCENE_48, PostIndexFields.Author, new WhitespaceAnalyzer(LuceneVersion.LUCENE_48));
                    bQuery.Add(authorParser.Parse(query.Author), Occur.MUST);
                }
            }

            // A new reader is opened on the configured index directory on every call.
            IndexSearcher searcher = new IndexSearcher(DirectoryReader.Open(FSDirectory.Open(new DirectoryInfo(SearchConfiguration.Instance().PostIndexDirectory))));

            //排序依据
            TopDocs hits;
            // Enough hits are collected to reach the end of the requested page. For example,
            // PageIndex 3 with PageSize 10 collects the top 30.
            int topCount = Math.Max(1, query.PageIndex * query.PageSize);

            //表示按字段进行排序,可以设定是否升序排列
            if (query.SortBy != FullTextQueryBlogThreadsSortBy.Relevance)
            {
                // Any sort other than relevance orders by LastUpdatedDate as a string, descending,
                // because the reverse flag is true.
                Sort sort = new Sort(new SortField(PostIndexFields.LastUpdatedDate, SortFieldType.STRING, true));
                //按日期排序
                if (query.SortBy == FullTextQueryBlogThreadsSortBy.ModifiedDate)
                    sort = new Sort(new SortField(PostIndexFields.LastUpdatedDate, SortFieldType.STRING, true));

                hits = searcher.Search(bQuery, null, topCount, sort);
            }
            else
            {
                // Relevance order uses Lucene's score.
                hits = searcher.Search(bQuery, topCount);
            }

            SearchResultDataSet<BlogThread> result = new SearchResultDataSet<BlogThread>();
            // Continuing the example, start is 20 and end is 30. If only 25 hits exist, end is
            // clamped to 25 and records 20 to 24 are returned.
            int start = (query.PageIndex - 1) * query.PageSize;
            int end = start + query.PageSize;
            if (end > hits.ScoreDocs.Length)
                end = hits.ScoreDocs.Length;

            Highlighter highlighter = null;
            // Highlighting uses StandardAnalyzer, not the thesaurus analyzer used for matching.
            Analyzer analyzer = new StandardAnalyzer(LuceneVersion.LUCENE_48);
            //设置摘要highlight
            if (!string.IsNullOrEmpty(query.Keyword))
            {
                string[] fields = new string[] { PostIndexFields.Subject
                    , PostIndexFields.Body
                    };

                MultiFieldQueryParser multiFieldParser = new MultiFieldQueryParser(LuceneVersion.LUCENE_48, fields, analyzer);
                // The highlight query is parsed from the scrubbed keyword, without the "*" suffix,
                // over subject and body only.
                Query multiFieldQuery = multiFieldParser.Parse(query.Keyword);

                QueryParser parser = new QueryParser(LuceneVersion.LUCENE_48, PostIndexFields.Body, new ThesaurusAnalyzer());

                // Matched terms are wrapped in a coloured font tag.
                highlighter = new Highlighter(new SimpleHTMLFormatter("<font color=\"#c60a00\">", "</font>"), new QueryScorer(multiFieldQuery));

                // Text is split into fragments of about 50 characters each.
                highlighter.TextFragmenter = new SimpleFragmenter(50);
            }

            //创建搜索的结果集
            for (int i = start; i < end; i++)
            {
                //根据索引里面保存的doc id获得索引文档
                Document doc = searcher.Doc(hits.ScoreDocs[i].Doc);

                // store the information in a serachResult object
                BlogThread item = ConvertDocumentToBlogThread(doc);

                //根据第一关键字highlight文档内容，产生最终显示的摘要信息
                if (!string.IsNullOrEmpty(query.Keyword))
                {
                    string body = item.Body;
                    TokenStream tokenStream = analyzer.GetTokenStream(PostIndexFields.Body, new StringReader(body));

                    string bodyFragment = null;
                    //内容的长度大于一定的长度才进行摘要内容的生成
                    if (!string.IsNullOrEmpty(body) && body.Length > MaxNumFragmentsRequired)
                    {
                        bodyFragment = highlighter.GetBestFragments(tokenStream, body, MaxNumFragmentsRequired, FragmentSeparator);
                    }

                    if (!string.IsNullOrEmpty(bodyFragment))
                        item.Body = bodyFragment;
                    else
                    {
                        // When no fragment is produced, the body falls back to its HTML trimmed to
                        // 100 characters.
                        item.Body = DalroNia.Utils.HtmlUtils.TrimHtml(item.Body, 100);
                    }

                    //标题
                    string subject = item.Subject;
                    tokenStream = analyzer.GetTokenStream(PostIndexFields.Subject, new StringReader(subject));
                    // The subject keeps its stored text when no fragment matches. Up to two
                    // fragments are joined with "...".
                    string subjectFragment = highlighter.GetBestFragments(tokenStream, subject, MaxNumFragmentsRequired, FragmentSeparator);
                    if (!string.IsNullOrEmpty(subjectFragment))
                        item.Subject = subjectFragment;
                }
                result.Records.Add(item);
            }

            // The reader is disposed only after every document on the page has been read.
            searcher.IndexReader.Dispose();

            // TotalHits is the full number of matches, not the page size.
            result.TotalRecords = hits.TotalHits;//hits.Length是未分页之前的真实结果数
            DateTime endTime = DateTime.Now;
            // Ticks divided by 10,000,000 give seconds. For example, 2,500,000 ticks gives 0.25.
            result.SearchDuration = ((endTime.Ticks - startTime.Ticks) / 10000000.0f);

            result.PageIndex = query.PageIndex;
            result.PageSize = query.PageSize;

            return result;
        }

        /// <summary>
        /// Builds a BlogThread only from the stored index fields. Numeric fields that are missing
        /// or cannot be parsed end up as 0.
        /// </summary>
        private static BlogThread ConvertDocumentToBlogThread(Document doc)
        {
            BlogThread blogThread = new BlogThread();

            int userID;
            int.TryParse(doc.Get(PostIndexFields.UserID), out userID);
            blogThread.OwnerUserID = userID;

            blogThread.Author = doc.Get(PostIndexFields.Author);

            int threadID;
            int.TryParse(doc.Get(PostIndexFields.ThreadID), out threadID);
            blogThread.ThreadID = threadID;

            blogThread.Subject = doc.Get(PostIndexFields.Subject);

            blogThread.Body = doc.Get(PostIndexFields.Body);

            int blogThreadTypeID;
            // BlogThreadTypeID is read from the SubjectPrefixID field.
            int.TryParse(doc.Get(PostIndexFields.SubjectPrefixID), out blogThreadTypeID);
            blogThread.BlogThreadTypeID = blogThreadTypeID;

            int userCategoryID;
            int.TryParse(doc.Get(PostIndexFields.UserCategoryID), out userCategoryID);
            blogThread.UserCategoryID = userCategoryID;

            int siteCategoryID;
            int.TryParse(doc.Get(PostIndexFields.SiteCategoryID), out siteCategoryID);
            blogThread.SiteCategoryID = siteCategoryID;

            // Tags is always set to a list, which may be empty. Each stored value becomes a
            // UserTag carrying only its name.
            string[] tags = doc.GetValues(PostIndexFields.Tags);
            blogThread.Tags = new List<UserTag>();
            if (tags != null && tags.Length > 0)
            {
                foreach (string tagName in tags)
                {
                    UserTag tag = new UserTag();
                    tag.TagName = tagName;
                    blogThread.Tags.Add(tag);
                }
            }

            bool isPublic;
            // IsPublic stays false unless the stored value parses as true.
            bool.TryParse(doc.Get(PostIndexFields.IsPublic), out isPublic);
            blogThread.IsPublic = isPublic;

            var status = (int)AuditingStatuses.Approved;
            int.TryParse(doc.Get(PostIndexFields.AuditingStatus), out status);
            blogThread.AuditingStatus = (AuditingStatuses)status;

            bool isEssential;
            bool.TryParse(doc.Get(PostIndexFields.IsEssential), out isEssential);
            blogThread.IsEssential = isEssential;

            // If the stored date is missing or not in DateTools format, the exception is swallowed
            // and PostDate keeps its default.
            try
            {
                blogThread.PostDate = DateTools.StringToDate(doc.Get(PostIndexFields.PostDate));
            }
            catch
            {
            }

            try
            {
                // LastRepliedDate is filled from the LastUpdatedDate field, and a bad or missing
                // value leaves it at its default.
                blogThread.LastRepliedDate = DateTools.StringToDate(doc.Get(PostIndexFields.LastUpdatedDate));
            }
            catch
            {
            }

            return blogThread;
        }
    }

}

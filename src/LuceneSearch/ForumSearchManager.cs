/*
 * Provides full-text search over forum threads using Lucene.Net. One shared instance, created
 * lazily by Instance, turns a ForumPostFullTextQuery into a scoring query and a non-scoring
 * filter, passes both to the base class search with a sort order and page, then highlights the
 * keyword in each hit's subject and body. ConvertObjToDocument writes threads into Lucene
 * documents and ConvertDocumentToObj reads them back, so their field names and formats must match
 * the queries Search builds. InitializeIndex rebuilds the index by paging through threads whose
 * auditing status has passed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Lucene.Net.Analysis;
using Lucene.Net.Analysis.Standard;
using Lucene.Net.Documents;
using Lucene.Net.QueryParsers.Classic;
using Lucene.Net.Analysis.Core;
using Lucene.Net.Search;
using Lucene.Net.Index;
using Lucene.Net.Util;
using Lucene.Net.Store;

using DalroNia.Common;
using DalroNia.Utils;
using DalroNia.Forum;
using DalroNia.Configuration;

namespace DalroNia.LuceneSearch
{
    /// <summary>
    /// Search manager for forum threads; indexing, paging and raw searching come from
    /// SearchManagerBase, and this class supplies the query building and the mapping between
    /// threads and documents.
    /// </summary>
    public class ForumSearchManager : SearchManagerBase<ForumThread>
    {
        /// <summary>
        /// Private so the only way to get an instance is through Instance, which always uses the
        /// "Forum" index directory.
        /// </summary>
        private ForumSearchManager(string indexFileDirectory)
            : base(indexFileDirectory)
        { }

        /// <summary>
        /// Lucene.ForumSearchManager的单例实例
        /// </summary>
        /// <returns></returns>
        public static ForumSearchManager Instance()
        {
            //用双checked锁实现
            if (_self == null)
            {
                // Two threads can both see null at the first check, so the lock lets only one of
                // them construct the instance.
                lock (lockObject)
                {
                    // Checked again inside the lock because another thread may have created the
                    // instance while this one waited; _self is volatile, so the fully built
                    // instance is visible to later unlocked reads.
                    if (_self == null)
                    {
                        _self = new ForumSearchManager(ForumIndexFileDirectory);
                    }
                }
            }

            return _self;
        }


        #region Public

        public SearchResultDataSet<ForumThread> Search(ForumPostFullTextQuery query)
        {
            // With no index files there is nothing to search, so an empty result set is returned
            // instead of opening the index.
            if (!IsIndexFilesExists) return new SearchResultDataSet<ForumThread>();

            // bq holds the clauses that affect relevance scoring; bqFilter holds clauses that only
            // narrow the matches and later becomes a QueryWrapperFilter.
            BooleanQuery bq = new BooleanQuery();
            BooleanQuery bqFilter = new BooleanQuery();

            #region Apply vars by query

            // A positive group ID restricts results to that exact group, which works because
            // GroupID is indexed NOT_ANALYZED as its plain number.
            if (query.SearchScopeGroupID > 0)
            {
                Lucene.Net.Index.Term BBTerm = new Lucene.Net.Index.Term(ForumIndexFields.GroupID, query.SearchScopeGroupID.ToString());
                Query queryBB = new TermQuery(BBTerm);
                bqFilter.Add(queryBB, Occur.MUST);
            }
            else
            {
                // Otherwise the scope is every site group whose present area is the channel area;
                // the IDs are joined with spaces, e.g. groups 3 and 8 give "3 8", which the
                // whitespace analyzer parses into OR'd terms on the GroupID field.
                QueryParser siteQueryParser = new QueryParser(CurrentLuceneVersion, ForumIndexFields.GroupID, new WhitespaceAnalyzer(CurrentLuceneVersion));
                IList<ForumSectionGroup> siteSectionGroups = ForumSectionGroups.GetSiteGroups(false);
                StringBuilder sbSectionGroups = new StringBuilder();
                if (siteSectionGroups != null)
                {
                    foreach (ForumSectionGroup group in siteSectionGroups)
                    {
                        if (group.PresentAreaID == PresentAreaIDs.Instance().Channel())
                            sbSectionGroups.Append(group.GroupID + " ");
                    }
                }

                Query queryBB = siteQueryParser.Parse(sbSectionGroups.ToString().TrimEnd(' '));
                bqFilter.Add(queryBB, Occur.MUST);
            }

            // A positive user ID adds an exact match on the author's user ID to the filter.
            if (query.UserID > 0)
            {
                Lucene.Net.Index.Term BBTerm = new Lucene.Net.Index.Term(ForumIndexFields.UserID, query.UserID.ToString());
                Query queryBB = new TermQuery(BBTerm);
                bqFilter.Add(queryBB, Occur.MUST);
            }

            // The section condition goes into the scoring query rather than the filter, but it is
            // still a MUST clause, so non-matching threads are excluded.
            if (query.SectionID > 0)
            {
                if (query.IncludeSectionDescendant)
                {
                    QueryParser boardQueryParser = new QueryParser(CurrentLuceneVersion, ForumIndexFields.SectionID, new WhitespaceAnalyzer(CurrentLuceneVersion));
                    IList<ForumSection> forumSections = ForumSections.GetAllChilds(query.SectionID, false);
                    StringBuilder sbSectionIDs = new StringBuilder();
                    // The requested section itself is listed first, then every descendant, e.g.
                    // section 5 with children 12 and 13 gives "5 12 13", matching threads in any
                    // of those sections.
                    sbSectionIDs.Append(query.SectionID.ToString());
                    if (forumSections != null)
                    {
                        foreach (ForumSection section in forumSections)
                        {
                            sbSectionIDs.Append(" " + section.SectionID);
                        }
                    }

                    Query queryBB = boardQueryParser.Parse(sbSectionIDs.ToString());

                    bq.Add(queryBB, Occur.MUST);
                }
                else
                {
                    Lucene.Net.Index.Term BBTerm = new Lucene.Net.Index.Term(ForumIndexFields.SectionID, query.SectionID.ToString());
                    Query queryBB = new TermQuery(BBTerm);
                    bq.Add(queryBB, Occur.MUST);
                }
            }

            if (!string.IsNullOrEmpty(query.Keyword))
            {
                Query queryKeyWord = null;
                // The keyword is lowercased to match the lowercased text stored at index time, and
                // the scrubbed value is written back into the caller's query object, so the
                // highlighting later uses this cleaned form.
                query.Keyword = StringUtilsForLucene.LuceneKeywordsScrubber(query.Keyword.ToLower());

                string segemntedQueryKeywords = SegmentForQueryParser(query.Keyword);
                if (!string.IsNullOrEmpty(query.Keyword))
                {
                    // Subject, body, tags and author are searched together; with the OR operator a
                    // thread needs only one of the segmented words in one of these fields, and
                    // thread scores come partly from the field boosts set at index time.
                    string[] fields = new string[4] { ForumIndexFields.Subject, ForumIndexFields.Body, ForumIndexFields.Tags, ForumIndexFields.Author };
                    MultiFieldQueryParser parser = new MultiFieldQueryParser(CurrentLuceneVersion, fields, GetChineseAnalyzerOfUnTokenized());
                    parser.LowercaseExpandedTerms = true;
                    parser.DefaultOperator = QueryParser.OR_OPERATOR;

                    queryKeyWord = parser.Parse(segemntedQueryKeywords);
                    bq.Add(queryKeyWord, Occur.MUST);
                }
            }

            // DateScopes counts days back from now, e.g. 7 gives an inclusive range from seven
            // days ago to today at day resolution; day-resolution DateTools strings sort in date
            // order, so a term range on them works as a date range.
            if (query.DateScopes > 0)
            {
                Lucene.Net.Index.Term beginDateTerm = new Lucene.Net.Index.Term(ForumIndexFields.LastUpdatedDate,
                    DateTools.DateToString(DateTime.Now.AddDays(-query.DateScopes), DateResolution.DAY));
                Lucene.Net.Index.Term endDateTerm = new Lucene.Net.Index.Term(ForumIndexFields.LastUpdatedDate, DateTools.DateToString(DateTime.Now, DateResolution.DAY));

                Query queryDateScope = new TermRangeQuery(beginDateTerm.Field, beginDateTerm.Bytes, endDateTerm.Bytes, true, true);
                bqFilter.Add(queryDateScope, Occur.MUST);
            }

            if (!string.IsNullOrEmpty(query.TagName))
            {
                // The tag name is split into words that must appear in the Tags field as a phrase,
                // allowing the gap given by PhraseQuerySlop.
                string[] TagWords = SegmentForPhraseQuery(query.TagName);

                if (TagWords != null && TagWords.Length > 0)
                {
                    PhraseQuery tagNameQuery = new PhraseQuery();

                    foreach (string word in TagWords)
                        tagNameQuery.Add(new Lucene.Net.Index.Term(ForumIndexFields.Tags, word));

                    tagNameQuery.Slop = PhraseQuerySlop;
                    // A boost of 3 to the 5th power, i.e. 243, makes a tag phrase match dominate
                    // the score against the keyword clauses.
                    tagNameQuery.Boost = (float)Math.Pow(3, 5);

                    bq.Add(tagNameQuery, Occur.MUST);
                }
            }

            #endregion

            //sortby
            SortField[] sortFields;

            switch (query.SortBy)
            {
                // Reverse string order on the yyyyMMdd-style date field puts the most recently
                // updated threads first.
                case FullTextQueryForumPostsSortBy.LastUpdatedDate:
                    sortFields = new SortField[] { new SortField(ForumIndexFields.LastUpdatedDate, SortFieldType.STRING, true) };
                    break;
                default:
                    // Any other sort value, including Relevance, sorts by Lucene score.
                    sortFields = new SortField[] { SortField.FIELD_SCORE };
                    break;
            }

            //最终查询执行
            Lucene.Net.Search.Filter filter = null;
            // The filter is created only when it has clauses, so a null filter is passed when
            // there is nothing to narrow.
            if (bqFilter.Clauses.Count > 0) filter = new Lucene.Net.Search.QueryWrapperFilter(bqFilter);

            SearchResultDataSet<ForumThread> resultPosts = base.Search(bq, filter, sortFields, query.PageIndex, query.PageSize);

            // Highlighting runs only on the returned page, after paging, and rewrites Subject and
            // Body on the result objects.
            foreach (ForumThread post in resultPosts.Records)
            {
                post.Subject = HighlighterForKeyWord(post.Subject, query.Keyword);
                post.Body = HighlighterForKeyWord(post.Body, query.Keyword);
            }

            return resultPosts;
        }

        #endregion

        #region Override Methods

        /// <summary>
        /// 重建论坛主题帖的索引，只索引审核通过的主题帖
        /// </summary>
        /// <param name="indexPath">索引文件所在目录</param>
        public override void InitializeIndex(String indexPath)
        {
            // The index directory is created if it is missing; any failure there is turned into an
            // ApplicationException.
            if (!System.IO.Directory.Exists(indexPath))
            {
                try
                {
                    System.IO.Directory.CreateDirectory(indexPath);
                }
                catch
                {
                    throw new ApplicationException(string.Format("create Directory '{0}' failed", PhysicalIndexDirectory));
                }
            }

            #region pageSettings

            // Threads are read 2000 at a time; e.g. 4500 passed threads give 4500 / 2000 = 2.25,
            // rounded up to 3 pages.
            int pageSize = 2000;
            bool isToDelete = true;

            // The first page is fetched before the loop so its TotalRecords can give the page
            // count, and the loop reuses it for page 1 instead of fetching it again.
            PagingDataSet<ForumThread> postRecords = ForumThreads.GetThreadsForManage(string.Empty, null, null, null, null, AuditingStatusesForDisplay.OnlyForPassed, pageSize, 1);

            double ss = Convert.ToDouble(postRecords.TotalRecords) / Convert.ToDouble(pageSize);
            int totalPages = (int)Math.Ceiling(ss);

            if (postRecords.TotalRecords > 0)
            {
                for (int pageIndex = 1; pageIndex <= totalPages; pageIndex++)
                {
                    if (pageIndex != 1) postRecords = ForumThreads.GetThreadsForManage(string.Empty, null, null, null, null, AuditingStatusesForDisplay.OnlyForPassed, pageSize, pageIndex);
                    base.Insert(postRecords.Records, indexPath, isToDelete);
                    // The delete flag is passed as true for the first batch only, and every later
                    // batch is inserted with false.
                    if (isToDelete) isToDelete = false;
                }
            }

            #endregion
        }

        /// <summary>
        /// 将Document转换为ForumThread对象
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        protected override ForumThread ConvertDocumentToObj(Document doc)
        {
            var post = new ForumThread();

            int result;

            // TryParse leaves result at 0 when the field is missing or not a number, so an
            // unparseable user ID becomes 0, just like the fields below.
            int.TryParse(doc.Get(ForumIndexFields.UserID), out result);
            post.UserID = result;

            post.GroupID = int.TryParse(doc.Get(ForumIndexFields.GroupID), out result) ? result : 0;
            post.SectionID = int.TryParse(doc.Get(ForumIndexFields.SectionID), out result) ? result : 0;
            post.ThreadID = int.TryParse(doc.Get(ForumIndexFields.ThreadID), out result) ? result : 0;
            post.PostID = int.TryParse(doc.Get(ForumIndexFields.PostID), out result) ? result : 0;

            post.Author = doc.Get(ForumIndexFields.Author);
            post.Subject = doc.Get(ForumIndexFields.Subject);
            post.Body = doc.Get(ForumIndexFields.Body);

            try
            {
                // A missing or malformed date throws inside DateTools and is swallowed, leaving
                // the property at its default value.
                post.PostDate = DateTools.StringToDate(doc.Get(ForumIndexFields.PostDate));
            }
            catch
            {
            }

            try
            {
                // The indexed LastUpdatedDate field is read back into LastRepliedDate, the same
                // property ConvertObjToDocument writes it from.
                post.LastRepliedDate = DateTools.StringToDate(doc.Get(ForumIndexFields.LastUpdatedDate));
            }
            catch
            {
            }

            return post;
        }

        protected override Document ConvertObjToDocument(ForumThread thread)
        {
            if (thread == null) return null;
            // Only threads whose auditing status is Passed produce a document; every other status
            // returns null, as does a null thread.
            if (thread.AuditingStatus != AuditingStatuses.Passed || thread.AuditingStatus == AuditingStatuses.Block) return null;


            Document doc = new Document();

            // ID fields are stored unanalyzed as their decimal strings so Search can match them
            // exactly with TermQuery or whitespace-parsed ID lists.
            Field field = new Field(ForumIndexFields.UserID, thread.UserID.ToString(), Field.Store.YES, Field.Index.NOT_ANALYZED);
            doc.Add(field);

            field = new Field(ForumIndexFields.GroupID, thread.GroupID.ToString(),
                Field.Store.YES, Field.Index.NOT_ANALYZED);
            doc.Add(field);

            field = new Field(ForumIndexFields.SectionID, thread.SectionID.ToString(),
                Field.Store.YES, Field.Index.NOT_ANALYZED);
            doc.Add(field);

            field = new Field(ForumIndexFields.ThreadID, thread.ThreadID.ToString(),
                Field.Store.YES, Field.Index.NOT_ANALYZED);
            doc.Add(field);

            field = new Field(ForumIndexFields.PostID, thread.PostID.ToString(),
                Field.Store.YES, Field.Index.NOT_ANALYZED);
            doc.Add(field);

            // Author is lowercased but not analyzed, so only the whole lowercased name matches as
            // a single term.
            field = new Field(ForumIndexFields.Author, thread.Author.ToLower(), Field.Store.YES, Field.Index.NOT_ANALYZED);
            doc.Add(field);

            field = new Field(ForumIndexFields.Subject, thread.Subject.ToLower(),
                Field.Store.YES, Field.Index.ANALYZED, Field.TermVector.YES);
            // Subject gets double weight in scoring compared with the unboosted body.
            field.Boost = 2f;
            doc.Add(field);

            // HTML tags are stripped from the body before lowercasing so markup is neither indexed
            // nor matched.
            field = new Field(ForumIndexFields.Body, HtmlUtils.StripAllTags(thread.Body).ToLower(),
                Field.Store.YES, Field.Index.ANALYZED, Field.TermVector.YES);
            doc.Add(field);

            if (thread.Tags != null)
            {
                foreach (string tag in thread.Tags)
                {
                    // Each tag is added as its own Tags field instance, analyzed and boosted
                    // twice, so a thread with several tags can match any one of them.
                    field = new Field(ForumIndexFields.Tags, tag.ToLower(), Field.Store.YES, Field.Index.ANALYZED);
                    field.Boost = 2f;
                    doc.Add(field);
                }
            }

            // Dates are stored at day resolution, the same format Search uses for its date range
            // and date sort.
            field = new Field(ForumIndexFields.PostDate,
                DateTools.DateToString(thread.PostDate, DateResolution.DAY),
                Field.Store.YES, Field.Index.NOT_ANALYZED);
            doc.Add(field);
            field = new Field(ForumIndexFields.LastUpdatedDate,
                DateTools.DateToString(thread.LastRepliedDate, DateResolution.DAY),
                Field.Store.YES, Field.Index.NOT_ANALYZED);
            doc.Add(field);

            return doc;
        }
        #endregion

        #region Private Static Fields

        /// <summary>
        /// Name of the index directory handed to the base constructor by Instance.
        /// </summary>
        private static readonly string ForumIndexFileDirectory = "Forum";
        /// <summary>
        /// The lazily created shared instance; volatile so the double-checked lock in Instance
        /// reads it correctly.
        /// </summary>
        private static volatile ForumSearchManager _self = null;
        /// <summary>
        /// Lock object that serialises instance creation in Instance.
        /// </summary>
        private static readonly object lockObject = new object();

        #endregion
    }
}

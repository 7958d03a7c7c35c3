/*
 * Serves a lazily created single instance of a Lucene search manager that indexes file threads
 * under the "File" directory and searches them. Search builds two boolean queries, one of scoring
 * clauses (category, keyword, tags) and one of restrictions (owner, public privacy) wrapped as a
 * filter. It hands both, with sort fields and paging, to the base class and then highlights the
 * keyword in the results. InitializeIndex pages through all threads 2000 at a time and sets the
 * create flag only for the first batch. ConvertObjToDocument and ConvertDocumentToObj map a
 * thread's fields to stored Lucene fields and back, and rejected or pending threads yield no
 * document.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Lucene.Net.Analysis;
using Lucene.Net.Documents;
using Lucene.Net.Index;
using Lucene.Net.QueryParsers.Classic;
using Lucene.Net.Analysis.Core;
using Lucene.Net.Search;
using Lucene.Net.Store;
using Lucene.Net.Util;
using DalroNia.Common;
using DalroNia.Application;
using DalroNia.Configuration;
using DalroNia.File;
using DalroNia.Utils;
using Version = Lucene.Net.Util.LuceneVersion;

namespace DalroNia.LuceneSearch
{
    public class FileSearchManager : SearchManagerBase<FileThread>
    {
        private static readonly string FileIndexFileDirectory = "File";
        /// <summary>
        /// Marked volatile so that a thread reading the field outside the lock in Instance sees a
        /// fully constructed manager.
        /// </summary>
        private static volatile FileSearchManager _self = null;
        private static readonly object lockObject = new object();

        #region Private Construct
        FileSearchManager(string IndexFileDirectory)
            : base(IndexFileDirectory)
        {
        }
        #endregion


        #region Static Method
        /// <summary>
        /// The outer null test avoids locking once the instance exists; the inner test stops two
        /// threads that both passed the outer test from each constructing a manager.
        /// </summary>
        public static FileSearchManager Instance()
        {
            if (_self == null)
            {
                lock (lockObject)
                {
                    if (_self == null)
                    {
                        _self = new FileSearchManager(FileIndexFileDirectory);
                    }
                }
            }

            return _self;
        }



        #endregion

        public SearchResultDataSet<FileThread> Search(FileThreadFullTextQuery query)
        {
            // With no index files present, an empty result set is returned without running any
            // query.
            if (!IsIndexFilesExists)
                return new SearchResultDataSet<FileThread>();

            #region Create Boolean Query

            // Clauses in whereQuery must match and affect scoring, while clauses in filterQuery
            // only restrict which documents qualify.
            BooleanQuery whereQuery = new BooleanQuery();

            BooleanQuery filterQuery = new BooleanQuery();

            // A UserID of 0 or less means no owner restriction.
            if (query.SearchScopeUserID > 0)
            {
                Term term = new Term(FileIndexFields.UserID, query.SearchScopeUserID.ToString());
                Query q = new TermQuery(term);
                filterQuery.Add(q, Occur.MUST);
            }

            #region SiteCategoryID

            if (query.SiteCategoryID > 0)
            {
                if (query.IncludeSiteCategoryDescendant)
                {
                    // Builds a space-separated list of the category and all its descendants, such
                    // as "5 12 13", and parses it on the SiteCategoryID field; under the parser's
                    // default OR operator, a thread in any listed category matches.
                    QueryParser qp = new QueryParser(CurrentLuceneVersion, FileIndexFields.SiteCategoryID, new WhitespaceAnalyzer(CurrentLuceneVersion));
                    List<SiteCategory> siteCategoryList = SiteCategories.Instance(ApplicationIDs.Instance().File()).GetAllChilds(query.SiteCategoryID);

                    StringBuilder searchParameters = new StringBuilder();
                    searchParameters.Append(query.SiteCategoryID.ToString());
                    // A null child list leaves only the category's own ID in the query.
                    if (siteCategoryList != null)
                    {
                        foreach (SiteCategory category in siteCategoryList)
                        {
                            searchParameters.Append(" " + category.CategoryID);
                        }
                    }

                    Query q = qp.Parse(searchParameters.ToString());

                    whereQuery.Add(q, Occur.MUST);
                }
                else
                {
                    Term term = new Term(FileIndexFields.SiteCategoryID, query.SiteCategoryID.ToString());
                    Query q = new TermQuery(term);
                    whereQuery.Add(q, Occur.MUST);
                }
            }


            #endregion

            if (query.IsPublicFilter)
            {
                Term term = new Term(FileIndexFields.PrivacyStatus, ((int)PrivacyStatuses.Public).ToString());
                Query q = new TermQuery(term);
                filterQuery.Add(q, Occur.MUST);
            }

            #region Keyword Query

            if (!string.IsNullOrEmpty(query.Keyword))
            {
                Query q = null;
                // The keyword is lower-cased to match the lower-cased indexed text, then scrubbed;
                // the scrubbed value is written back into the query object, so the highlighting at
                // the end uses it too.
                query.Keyword = StringUtilsForLucene.LuceneKeywordsScrubber(query.Keyword.ToLower());

                string segment = SegmentForQueryParser(query.Keyword);


                // Checked again because scrubbing can leave the keyword empty.
                if (!string.IsNullOrEmpty(query.Keyword))
                {
                    string[] fieldNames = new string[] { FileIndexFields.Subject, FileIndexFields.Body, FileIndexFields.Tags, FileIndexFields.Author };
                    // With OR as the default operator, any segmented term that appears in the
                    // subject, body, tags or author field can satisfy this clause.
                    MultiFieldQueryParser queryParser = new MultiFieldQueryParser(CurrentLuceneVersion, fieldNames, GetChineseAnalyzerOfUnTokenized());

                    queryParser.LowercaseExpandedTerms = true;
                    queryParser.DefaultOperator = QueryParser.OR_OPERATOR;

                    q = queryParser.Parse(segment);
                    whereQuery.Add(q, Occur.MUST);
                }
            }

            #endregion

            // Tags
            if (query.TagNames != null && query.TagNames.Length > 0)
            {
                // The tag names are joined and segmented into terms that must appear as a phrase
                // in the Tags field; the boost of 3^5 = 243 makes tag matches dominate the score.
                string[] segs = SegmentForPhraseQuery(string.Join(" ", query.TagNames));
                if (segs != null && segs.Length > 0)
                {
                    PhraseQuery q = new PhraseQuery();

                    foreach (string s in segs)
                        q.Add(new Term(FileIndexFields.Tags, s));

                    q.Boost = (float)(Math.Pow(3, 5));
                    whereQuery.Add(q, Occur.MUST);
                }
            }

            #endregion


            #region Sort By

            SortField[] sortFields;

            // Sorting by last-updated date uses ThreadID in reverse order; any other choice ranks
            // by relevance score.
            if (query.SortBy == FullTextQueryFileThreadsSortBy.LastUpdatedDate)
                sortFields = new SortField[] { new SortField(FileIndexFields.ThreadID, SortFieldType.INT32, true) };
            else
                sortFields = new SortField[] { SortField.FIELD_SCORE };

            #endregion


            Filter filter = null;

            // The filter stays null when no owner or privacy restriction was added.
            if (filterQuery.Clauses.Count > 0)
                filter = new QueryWrapperFilter(filterQuery);


            SearchResultDataSet<FileThread> infos = base.Search(whereQuery, filter, sortFields, query.PageIndex, query.PageSize);

            // Subject and Summary are replaced with the base class's highlighted form of the
            // scrubbed keyword.
            foreach (FileThread item in infos.Records)
            {
                item.Subject = base.HighlighterForKeyWord(item.Subject, query.Keyword);
                item.Summary = base.HighlighterForKeyWord(item.Summary, query.Keyword);
            }

            return infos;
        }

        public override void InitializeIndex(string indexPath)
        {
            if (!System.IO.Directory.Exists(indexPath))
            {
                try
                {
                    System.IO.Directory.CreateDirectory(indexPath);
                }
                catch
                {
                    // Any failure to create the directory is rethrown as an ApplicationException
                    // that names PhysicalIndexDirectory.
                    throw new ApplicationException(string.Format("create Directory '{0}' failed", PhysicalIndexDirectory));
                }
            }

            int pageSize = 2000;
            bool createIndex = true;

            // The first page also supplies TotalRecords for the page count: for example, 4500
            // threads / 2000 = 2.25, which rounds up to 3 pages.
            PagingDataSet<FileThread> threads = FileThreads.GetThreadsForAdmin(pageSize, 1, null, -1, string.Empty);

            double d = Convert.ToDouble(threads.TotalRecords) / Convert.ToDouble(pageSize);
            int totalPages = (int)Math.Ceiling(d);

            if (threads.TotalRecords > 0)
            {
                for (int i = 1; i <= totalPages; i++)
                {
                    // Page 1 was already fetched above, so it is reused instead of being fetched
                    // again.
                    if (i != 1)
                        threads = FileThreads.GetThreadsForAdmin(pageSize, i, null, -1, string.Empty);

                    base.Insert(threads.Records, indexPath, createIndex);

                    // Only the first batch is inserted with createIndex true, and every later
                    // batch passes false.
                    if (createIndex) createIndex = false;
                }
            }

        }

        protected override FileThread ConvertDocumentToObj(Document doc)
        {
            FileThread thread = new FileThread();

            // Each numeric field is read with TryParse, so a missing or malformed value yields 0
            // instead of throwing.
            int userID;
            int.TryParse(doc.Get(FileIndexFields.UserID), out userID);
            thread.OwnerUserID = userID;
            thread.Author = doc.Get(FileIndexFields.Author);

            int threadID;
            int.TryParse(doc.Get(FileIndexFields.ThreadID), out threadID);
            thread.ThreadID = threadID;
            thread.Subject = doc.Get(FileIndexFields.Subject);

            // Summary comes from the stored Body field, which holds the body text with its tags
            // stripped and in lower case.
            thread.Summary = doc.Get(FileIndexFields.Body);

            long contentSize;
            long.TryParse(doc.Get(FileIndexFields.ContentSize), out contentSize);
            thread.ContentSize = contentSize;

            int userCategoryID;
            int.TryParse(doc.Get(FileIndexFields.UserCategoryID), out userCategoryID);
            thread.UserCategoryID = userCategoryID;

            int siteCategpryID;
            int.TryParse(doc.Get(FileIndexFields.SiteCategoryID), out siteCategpryID);
            thread.SiteCategoryID = siteCategpryID;

            int privacyStatus;
            int.TryParse(doc.Get(FileIndexFields.PrivacyStatus), out privacyStatus);
            thread.PrivacyStatus = (PrivacyStatuses)privacyStatus;

            int auditingStaus = (int)AuditingStatuses.Passed;
            int.TryParse(doc.Get(FileIndexFields.AuditingStatus), out auditingStaus);
            thread.AuditingStatus = (AuditingStatuses)auditingStaus;

            // A PostDate that is missing or cannot be parsed is ignored, and the thread keeps its
            // default PostDate.
            try
            {
                thread.PostDate = DateTools.StringToDate(doc.Get(FileIndexFields.PostDate));
            }
            catch
            {
            }

            return thread;
        }

        protected override Document ConvertObjToDocument(FileThread thread)
        {
            // A null thread, or a thread that is rejected or still pending auditing, produces null
            // instead of a document.
            if (thread == null)
                return null;

            if (thread.AuditingStatus == AuditingStatuses.RejectAuditing
                || thread.AuditingStatus == AuditingStatuses.PendingAuditing)
                return null;

            Document doc = new Document();
            // NOT_ANALYZED fields are indexed as one exact token, which is what the TermQuery
            // clauses on UserID, SiteCategoryID and PrivacyStatus in Search compare against.
            Field field = new Field(FileIndexFields.ContentSize, thread.ContentSize.ToString(),
                                                               Field.Store.YES, Field.Index.NOT_ANALYZED);
            doc.Add(field);
            field = new Field(FileIndexFields.UserID, thread.OwnerUserID.ToString(), Field.Store.YES, Field.Index.NOT_ANALYZED);
            doc.Add(field);

            field = new Field(FileIndexFields.ThreadID, thread.ThreadID.ToString(), Field.Store.YES, Field.Index.NOT_ANALYZED);
            doc.Add(field);

            field = new Field(FileIndexFields.Author, thread.Author.ToLower(), Field.Store.YES, Field.Index.NOT_ANALYZED);
            doc.Add(field);

            // Subject is lower-cased, analyzed and stored with term vectors, and its boost of 2
            // weights title matches above body matches.
            field = new Field(FileIndexFields.Subject, thread.Subject.ToLower(), Field.Store.YES,
                                                                      Field.Index.ANALYZED, Field.TermVector.YES);
            field.Boost = 2f;
            doc.Add(field);

            // The body comes from GetBody(false), is lower-cased and has every HTML tag stripped
            // before it is analyzed.
            field = new Field(FileIndexFields.Body, HtmlUtils.StripAllTags(thread.GetBody(false).ToLower()), Field.Store.YES,
                                                                      Field.Index.ANALYZED, Field.TermVector.YES);

            doc.Add(field);

            field = new Field(FileIndexFields.UserCategoryID, thread.UserCategoryID.ToString(), Field.Store.YES,
                                                                    Field.Index.NOT_ANALYZED);
            doc.Add(field);

            field = new Field(FileIndexFields.SiteCategoryID, thread.SiteCategoryID.ToString(), Field.Store.YES,
                                                                Field.Index.NOT_ANALYZED);
            doc.Add(field);

            if (thread.UserTags != null)
            {
                // Each tag becomes its own analyzed Tags field with a boost of 2, and these are
                // the terms the phrase query in Search matches.
                foreach (string tag in thread.UserTags)
                {
                    field = new Field(FileIndexFields.Tags, tag.ToLower(), Field.Store.YES, Field.Index.ANALYZED);
                    field.Boost = 2;
                    doc.Add(field);
                }
            }

            field = new Field(FileIndexFields.PrivacyStatus, ((int)thread.PrivacyStatus).ToString().ToLower(),
                                                                Field.Store.YES, Field.Index.NOT_ANALYZED);
            doc.Add(field);

            field = new Field(FileIndexFields.AuditingStatus, ((int)thread.AuditingStatus).ToString(),
                                                                Field.Store.YES, Field.Index.NOT_ANALYZED);
            doc.Add(field);

            // PostDate is stored at day resolution, so the time of day is not kept and reading it
            // back gives only the date.
            field = new Field(FileIndexFields.PostDate,
                                                  DateTools.DateToString(thread.PostDate, DateResolution.DAY),
                                                     Field.Store.YES, Field.Index.NOT_ANALYZED);
            doc.Add(field);

            return doc;
        }
    }
}

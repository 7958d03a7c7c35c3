/*
 * Checks full-text search end to end. A test thread type becomes a Lucene document with
 * lowercased, analyzed Subject and Body, a day-string PostDate and an exact ThreadID, and is read
 * back the same way. The first test fills a SQL table, rebuilds the index from it, then searches
 * by keyword, page and date. The second test writes to a separate index directory through Insert,
 * Update and Delete alone. Each test deletes its index directory first, so results never depend on
 * an earlier run.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using DalroNia.Common;
using DalroNia.LuceneSearch;
using Lucene.Net.Documents;
using Lucene.Net.QueryParsers.Classic;
using Lucene.Net.Search;
using Xunit;

namespace DalroNia.Tests
{
    /// <summary>
    /// Full-text search on SearchManagerBase (Lucene.Net 4.8 with the PanGu replacement). Its first-commit
    /// subclasses (File's and Forum's search managers) come with their applications, so these tests use
    /// TestThreadSearchManager below: a subclass written as ForumSearchManager is, over rows of a table that
    /// the test fills with SQL.
    /// </summary>
    [Collection("Site")]
    public class SearchManagerTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so the site is entered before every test.
        /// </summary>
        public SearchManagerTests(InstalledSite site)
        {
            InProcessSite.Enter();
        }

        [Fact]
        public void InitializeIndex_ThenSearch_FindsChineseAndEnglishKeywords_PagedSortedAndHighlighted()
        {
            // The table is created once and emptied on every run, so the four rows below are the
            // only ones InitializeIndex reads.
            Execute("create table if not exists TestThreads (ThreadID int primary key, Subject varchar(256), Body varchar(2000), PostDate datetime)");
            Execute("delete from TestThreads");
            Execute("insert into TestThreads values (1, '中文全文搜索', '讨论中文分词和 Lucene search', '2026-01-01'), " +
                "(2, 'Lucene search engine', 'indexing and searching text', '2026-03-01'), " +
                "(3, '天气预报', '明天下雨', '2026-02-01'), (4, '全文搜索的索引', 'search index of 中文', '2026-04-01')");

            var manager = new TestThreadSearchManager();
            // Removing the index directory makes IsIndexFilesExists false, so a search before
            // indexing returns an empty result with zero records.
            if (Directory.Exists(manager.PhysicalIndexDirectory))
                Directory.Delete(manager.PhysicalIndexDirectory, true);
            Assert.Equal(0, manager.Search("中文", 1, 10, false).TotalRecords);

            manager.InitializeIndex(manager.PhysicalIndexDirectory);

            SearchResultDataSet<TestThread> chinese = manager.Search("中文", 1, 10, false);
            // Only threads 1 and 4 hold the keyword, in Subject or Body; ids are ordered because
            // relevance order is not asserted.
            Assert.Equal(new[] { 1, 4 }, chinese.Records.Select(t => t.ThreadID).OrderBy(id => id));
            Assert.Contains("<font color=\"#c60a00\">中文</font>", chinese.Records.First(t => t.ThreadID == 1).Subject);

            // Three threads contain the term (1, 2 and 4). Sorted newest first, 4 then 2 fill page
            // one of size 2, and 1 alone is page two, while TotalRecords stays 3.
            SearchResultDataSet<TestThread> firstPage = manager.Search("Search", 1, 2, true);
            SearchResultDataSet<TestThread> secondPage = manager.Search("Search", 2, 2, true);
            Assert.Equal(3, firstPage.TotalRecords);
            Assert.Equal(new[] { 4, 2 }, firstPage.Records.Select(t => t.ThreadID));
            Assert.Equal(new[] { 1 }, secondPage.Records.Select(t => t.ThreadID));
            // Records[1] is thread 2, whose stored Subject was lowercased at indexing, so the
            // highlighted word appears in lowercase.
            Assert.Contains("<font color=\"#c60a00\">search</font>", firstPage.Records[1].Subject);

            // An empty keyword adds no clause, and a BooleanQuery with no clauses matches nothing.
            Assert.Equal(0, manager.Search(string.Empty, 1, 10, false).TotalRecords);
        }

        [Fact]
        public void InsertUpdateDelete_AreSeenByTheNextSearch()
        {
            // Its own index directory keeps this test apart from the table-built index of the
            // other test.
            var manager = new TestThreadSearchManager("TestThreadsChanges");
            if (Directory.Exists(manager.PhysicalIndexDirectory))
                Directory.Delete(manager.PhysicalIndexDirectory, true);
            // A null id list makes Delete report false.
            Assert.False(manager.Delete(null, "ThreadID"));

            Assert.True(manager.Insert(new List<TestThread> { new TestThread { ThreadID = 10, Subject = "春天的花园", Body = "garden", PostDate = DateTime.Now } }));
            // The second Insert adds to the index the first one created, so both threads are then
            // found.
            Assert.True(manager.Insert(new List<TestThread> { new TestThread { ThreadID = 11, Subject = "秋天的花园", Body = "garden", PostDate = DateTime.Now } }));
            Assert.Equal(2, manager.Search("花园", 1, 10, false).TotalRecords);

            Func<IList<TestThread>, IList<int>> ids = threads => threads.Select(t => t.ThreadID).ToList();
            // Update takes the ids to replace from this function and matches them on the exact
            // ThreadID field. Thread 10 loses its old text, so only 11 keeps the first keyword and
            // 10 is found by its new word.
            Assert.True(manager.Update(new List<TestThread> { new TestThread { ThreadID = 10, Subject = "冬天的雪", Body = "snow", PostDate = DateTime.Now } }, ids, "ThreadID"));
            Assert.Equal(new[] { 11 }, manager.Search("花园", 1, 10, false).Records.Select(t => t.ThreadID));
            Assert.Equal(new[] { 10 }, manager.Search("snow", 1, 10, false).Records.Select(t => t.ThreadID));

            // After deleting 11 no thread has the first keyword, while the updated thread 10 is
            // still found.
            Assert.True(manager.Delete(new List<int> { 11 }, "ThreadID"));
            Assert.Equal(0, manager.Search("花园", 1, 10, false).TotalRecords);
            Assert.Equal(1, manager.Search("snow", 1, 10, false).TotalRecords);
        }

        private static void Execute(string sql)
        {
            using (var connection = new SqlConnection(InstalledSite.ConnectionString))
            {
                connection.Open();
                new SqlCommand(sql, connection).ExecuteNonQuery();
            }
        }

        public class TestThread
        {
            public int ThreadID { get; set; }
            public string Subject { get; set; }
            public string Body { get; set; }
            public DateTime PostDate { get; set; }
        }

        /// <summary>Written as ForumSearchManager is: keywords segmented for the parser, filters, sort, highlighting.</summary>
        public class TestThreadSearchManager : SearchManagerBase<TestThread>
        {
            public TestThreadSearchManager(string indexFileDirectory = "TestThreads")
                : base(indexFileDirectory)
            {
            }

            /// <summary>
            /// Returns an empty result when no index exists. Otherwise the keyword is lowercased to
            /// match the indexed text, segmented and parsed across Subject and Body as one required
            /// clause. The original keyword is kept for highlighting each returned Subject.
            /// </summary>
            public SearchResultDataSet<TestThread> Search(string keyword, int pageIndex, int pageSize, bool byPostDate)
            {
                if (!IsIndexFilesExists)
                    return new SearchResultDataSet<TestThread>();

                var query = new BooleanQuery();
                if (!string.IsNullOrEmpty(keyword))
                {
                    var parser = new MultiFieldQueryParser(CurrentLuceneVersion, new[] { "Subject", "Body" }, GetChineseAnalyzerOfUnTokenized());
                    query.Add(parser.Parse(SegmentForQueryParser(keyword.ToLower())), Occur.MUST);
                }
                // A descending string sort on the yyyyMMdd PostDate text gives newest first.
                SortField[] sortFields = byPostDate ? new[] { new SortField("PostDate", SortFieldType.STRING, true) } : null;

                SearchResultDataSet<TestThread> result = Search(query, null, sortFields, pageIndex, pageSize);
                foreach (TestThread thread in result.Records)
                    thread.Subject = HighlighterForKeyWord(thread.Subject, keyword);
                return result;
            }

            public override void InitializeIndex(string indexPath)
            {
                // Reads every row before writing, then indexes them in one Insert call; Subject,
                // Body and PostDate must be non-null, as the direct casts throw on DBNull.
                Directory.CreateDirectory(indexPath);
                var threads = new List<TestThread>();
                using (var connection = new SqlConnection(InstalledSite.ConnectionString))
                {
                    connection.Open();
                    using (SqlDataReader dr = new SqlCommand("select ThreadID, Subject, Body, PostDate from TestThreads", connection).ExecuteReader())
                    {
                        while (dr.Read())
                            threads.Add(new TestThread { ThreadID = (int)dr["ThreadID"], Subject = (string)dr["Subject"], Body = (string)dr["Body"], PostDate = (DateTime)dr["PostDate"] });
                    }
                }
                Insert(threads, indexPath, true);
            }

            protected override Document ConvertObjToDocument(TestThread thread)
            {
                var doc = new Document();
                // ThreadID is stored unanalyzed, so one exact term identifies a thread for Update
                // and Delete.
                doc.Add(new Field("ThreadID", thread.ThreadID.ToString(), Field.Store.YES, Field.Index.NOT_ANALYZED));
                // Lowercasing before analysis matches the lowercased query text.
                doc.Add(new Field("Subject", thread.Subject.ToLower(), Field.Store.YES, Field.Index.ANALYZED, Field.TermVector.YES));
                doc.Add(new Field("Body", thread.Body.ToLower(), Field.Store.YES, Field.Index.ANALYZED, Field.TermVector.YES));
                // Day resolution drops the time of day, so PostDate reads back with no time part.
                doc.Add(new Field("PostDate", DateTools.DateToString(thread.PostDate, DateResolution.DAY), Field.Store.YES, Field.Index.NOT_ANALYZED));
                return doc;
            }

            protected override TestThread ConvertDocumentToObj(Document doc)
            {
                return new TestThread
                {
                    ThreadID = int.Parse(doc.Get("ThreadID")),
                    Subject = doc.Get("Subject"),
                    Body = doc.Get("Body"),
                    PostDate = DateTools.StringToDate(doc.Get("PostDate"))
                };
            }
        }
    }
}

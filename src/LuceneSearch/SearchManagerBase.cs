/*
 * Generic base for a Lucene index stored under the global index directory, with subclasses
 * converting between T and Document. Insert, Delete and Update write to the index under locks and
 * force-merge it to one segment after each write. The two Search overloads open a fresh reader per
 * call, convert hits back to T and drop null conversions. Keyword helpers segment Chinese text
 * with PanGu into boosted parser strings or phrase terms, and HighlighterForKeyWord marks matches
 * in result text. Directory and index-file existence are cached lazily in fields.
 */
using Lucene.Net.Analysis.PanGu;
using Lucene.Net.Documents;
using Lucene.Net.Index;
using Lucene.Net.QueryParsers;
using Lucene.Net.Search;
using Lucene.Net.Store;
using Lucene.Net.Util;
using PanGu;
using PanGu.HighLight;
using PanGu.Match;
using DalroNia.Common;
using DalroNia.Configuration;
using DalroNia.Utils;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;

namespace DalroNia.LuceneSearch
{
    /// <summary>
    /// 包含DalroNia产品搜索索引管理器的基本功能
    /// </summary>
    /// <typeparam name="T">返回搜索结果的类型</typeparam>
    public abstract class SearchManagerBase<T> where T : class
    {
        /// <summary>
        /// 当前Lucene版本
        /// </summary>
        protected readonly Lucene.Net.Util.LuceneVersion CurrentLuceneVersion = Lucene.Net.Util.LuceneVersion.LUCENE_48;

        /// <summary>
        /// 索引存储目录
        /// </summary>
        public string IndexFileDirectory = "";

        /// <summary>
        /// 搜索结果中，每个Field命中摘要(Summary)包含的最大数据
        /// </summary>
        protected static readonly int MaxNumFragmentsRequired = 2;

        /// <summary>
        /// Term替代词语之间最短距离
        /// </summary>
        protected static readonly int PhraseQuerySlop = 2;

        private string physicalIndexDirectory = null;

        /// <summary>
        /// 索引目录是否存在
        /// </summary>
        protected bool? isIndexDirectoryExists = null;

        /// <summary>
        /// 初始化索引
        /// </summary>
        /// <param name="indexPath">指定的全局搜索索引存储目录</param>
        public abstract void InitializeIndex(string indexPath);

        /// <summary>
        /// 将对象转换为Document
        /// </summary>
        protected abstract Document ConvertObjToDocument(T obj);

        /// <summary>
        /// 将Document转换为对象
        /// </summary>
        protected abstract T ConvertDocumentToObj(Document doc);

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="indexFileDirectory">索引存储目录</param>
        protected SearchManagerBase(string indexFileDirectory)
        {
            this.IndexFileDirectory = indexFileDirectory;
        }

        /// <summary>
        /// 搜索索引存储目录绝对路径
        /// </summary>
        public string PhysicalIndexDirectory
        {
            get
            {
                // The path is combined once and cached, so changing IndexFileDirectory after the
                // first read no longer moves the index.
                if (physicalIndexDirectory == null)
                    physicalIndexDirectory = Path.Combine(SearchConfiguration.Instance().GlobalIndexDirectory, IndexFileDirectory);
                return physicalIndexDirectory;
            }
        }

        /// <summary>
        /// 索引目录是否存在
        /// </summary>
        public bool IsIndexDirectoryExists
        {
            get
            {
                // The first answer is cached either way. Insert flips it to true after creating
                // the directory, and a directory deleted later is not noticed.
                if (!isIndexDirectoryExists.HasValue)
                {
                    isIndexDirectoryExists = System.IO.Directory.Exists(PhysicalIndexDirectory);
                }
                return isIndexDirectoryExists.Value;
            }
        }

        private bool? isIndexFilesExists = null;

        /// <summary>
        /// 索引文件是否存在
        /// </summary>
        public bool IsIndexFilesExists
        {
            get
            {
                // Only a true result is cached. While no index exists the check runs again on
                // every read, so the first successful Insert switches later calls to append mode
                // without any reset.
                if (isIndexFilesExists != true)
                {
                    isIndexFilesExists = IsExistsIndexFiles(PhysicalIndexDirectory);
                }
                return isIndexFilesExists.Value;
            }
        }

        /// <summary>
        /// 检验指定索引是否存在
        /// </summary>
        /// <param name="indexPath">索引文件路径</param>
        protected bool IsExistsIndexFiles(string indexPath)
        {
            // DirectoryReader.IndexExists reports whether a Lucene index is present in the folder,
            // not merely whether the folder exists.
            var isExistsIndexFiles = DirectoryReader.IndexExists(FSDirectory.Open(new DirectoryInfo(indexPath)));
            return isExistsIndexFiles;
        }

        /// <summary>
        /// 创建中文分析器
        /// </summary>
        protected Lucene.Net.Analysis.Analyzer GetChineseAnalyzer()
        {
            // Tokenizing PanGu analyzer, passed to every IndexWriter opened by Insert and Delete.
            return new PanGuAnalyzer();
        }

        /// <summary>
        /// 创建不分词中文分析器
        /// </summary>
        protected Lucene.Net.Analysis.Analyzer GetChineseAnalyzerOfUnTokenized()
        {
            return new PanGuAnalyzer(true);
        }

        /// <summary>
        /// 分词
        /// </summary>
        protected static ICollection<WordInfo> SegmentToWordInfos(string str)
        {
            // Case folding (IgnoreCapital) and whitespace skipping are on. Synonym output,
            // traditional-to-simplified conversion, stop-word filtering and name recognition are
            // all off.
            Segment segment = new Segment();

            //忽略大小写，所有的英文字母都会转成小写。
            //输出同义词，会把近义词一起输出到分词结果中。
            //简繁体转换，开启后会把繁体中文转成简体。
            MatchOptions options = new MatchOptions
            {
                ChineseNameIdentify = false,
                FrequencyFirst = false,
                MultiDimensionality = false,
                EnglishMultiDimensionality = false,
                FilterStopWords = false,
                IgnoreSpace = true,
                ForceSingleWord = false,
                TraditionalChineseEnabled = false,
                OutputSimplifiedTraditional = false,
                UnknownWordIdentify = false,
                FilterEnglish = false,
                FilterNumeric = false,
                IgnoreCapital = true,
                EnglishSegment = false,
                SynonymOutput = false,
                WildcardOutput = false,
                WildcardSegment = false,
            };

            //分词匹配时各种词条的权重值。
            MatchParameter parameter = new MatchParameter
            {
                UnknowRank = 1,
                BestRank = 5,
                SecRank = 3,
                ThirdRank = 2,
                SingleRank = 1,
                NumericRank = 1,
                EnglishRank = 5,
                EnglishLowerRank = 3,
                EnglishStemRank = 2,
                SymbolRank = 2,
                SimplifiedTraditionalRank = 1,
                SynonymRank = 1,
                WildcardRank = 1,
                FilterEnglishLength = 0,
                FilterNumericLength = 0,
                CustomRuleAssemblyFileName = string.Empty,
                CustomRuleFullClassName = string.Empty,
            };

            // Each segmented word comes back with a Rank, which SegmentForQueryParser turns into a
            // boost.
            return segment.DoSegment(str, options, parameter);
        }

        /// <summary>
        /// 从关键字转换为特定的Parser格式
        /// </summary>
        protected static string SegmentForQueryParser(string keywords)
        {
            var sb = new StringBuilder();
            var wordInfos = SegmentToWordInfos(keywords);
            // This is the highest rank among non-null words. DefaultIfEmpty makes it 0 when
            // segmentation yields nothing, which disables the low-rank filter below.
            var maxRank = wordInfos.Where(n => n != null).Select(n => n.Rank).DefaultIfEmpty().Max();

            foreach (var wordInfo in wordInfos)
            {
                if (wordInfo == null)
                    continue;

                //过滤低权重的词
                if (maxRank > 1 && wordInfo.Rank <= 1)
                    continue;

                // Each word becomes word^boost, where boost is 3^Rank: rank 5 gives ^243.0, rank 3
                // gives ^27.0 and rank 1 gives ^3.0. Words of rank 1 or lower have already been
                // dropped whenever a higher-ranked word exists.
                sb.AppendFormat("{0}^{1}.0 ", wordInfo.Word, (int)Math.Pow(3, wordInfo.Rank));
            }

            var result = sb.ToString().Trim();
            // If every word was filtered out, or segmentation returned nothing, the raw keywords
            // go to the parser unchanged.
            return string.IsNullOrEmpty(result) ? keywords : result;
        }

        /// <summary>
        /// 从关键字转换为数组
        /// </summary>
        protected static string[] SegmentForPhraseQuery(string keywords)
        {
            var wordInfos = SegmentToWordInfos(keywords);

            return wordInfos.Select(n => n.Word).ToArray();
        }

        /// <summary>
        /// 加锁对象，避免相应的冲突
        /// </summary>
        private object insertLockObject = new object();
        /// <summary>
        /// Lock used only by Update, so one delete-then-insert pair is not interleaved with another
        /// Update. Insert and Delete serialize on insertLockObject, which is taken inside this
        /// lock.
        /// </summary>
        private readonly object updateLockObject = new object();

        /// <summary>
        /// Insert
        /// </summary>
        /// <param name="threads">要加入索引的对象</param>
        public bool Insert(IList<T> threads)
        {
            // Creates the folder on the first insert and records that in the cached flag. A
            // creation failure is rethrown as an ApplicationException naming the path.
            if (!IsIndexDirectoryExists)
            {
                try
                {
                    System.IO.Directory.CreateDirectory(PhysicalIndexDirectory);
                    isIndexDirectoryExists = true;
                }
                catch
                {
                    throw new ApplicationException(string.Format(@"create Directory '{0}' failed", PhysicalIndexDirectory));
                }
            }
            // The index opens in CREATE mode only when no index files exist yet, so the first
            // batch starts a new index and later batches append.
            return Insert(threads, PhysicalIndexDirectory, !IsIndexFilesExists);
        }

        /// <summary>
        /// Insert
        /// </summary>
        /// <param name="indexPath">索引存储文件夹</param>
        /// <param name="createIndexFile">是否修改创建索引文件(删除原有内容)</param>
        public bool Insert(IList<T> objs, string indexPath, bool createIndexFile)
        {
            // Null or empty input returns false without touching the index.
            if (objs == null || objs.Count == 0)
                return false;

            bool result = false;
            lock (insertLockObject)
            {
                Lucene.Net.Store.Directory directory = FSDirectory.Open(new DirectoryInfo(indexPath));
                // CREATE wipes any existing index in the folder, while CREATE_OR_APPEND keeps it.
                // A LogByteSizeMergePolicy is set here so the cast to LogMergePolicy on the next
                // line succeeds.
                IndexWriter indexWriter = new IndexWriter(directory, new IndexWriterConfig(CurrentLuceneVersion, GetChineseAnalyzer()) { OpenMode = createIndexFile ? OpenMode.CREATE : OpenMode.CREATE_OR_APPEND, MergePolicy = new LogByteSizeMergePolicy() });
                ((LogMergePolicy)indexWriter.Config.MergePolicy).MergeFactor = SearchConfiguration.Instance().MergeFactor;
                // The buffered document count before a flush comes from the MaxMergeDocs setting.
                // Compound files pack each segment into one file.
                indexWriter.Config.MaxBufferedDocs = SearchConfiguration.Instance().MaxMergeDocs;
                indexWriter.Config.UseCompoundFile = true;
                try
                {
                    foreach (T obj in objs)
                    {
                        // Null objects, and objects whose conversion returns null, are skipped
                        // rather than failing the batch.
                        if (obj == null)
                            continue;
                        var doc = ConvertObjToDocument(obj);
                        if (doc != null)
                            indexWriter.AddDocument(doc);
                    }
                    result = true;
                    // Merges the whole index down to a single segment after each batch.
                    indexWriter.ForceMerge(1);
                }
                finally
                {
                    // Disposing the writer commits and releases the write lock. The directory is
                    // closed after it whether or not the loop threw.
                    indexWriter.Dispose();
                    directory.Dispose();
                }
            }
            return result;
        }

        /// <summary>
        /// 从指定的索引中删除
        /// </summary>
        public bool Delete(IList<int> ids, string idIndexFieldName)
        {
            // An empty id list, or an index that does not exist yet, returns false and deletes
            // nothing. Update relies on this to decide whether to insert.
            if (ids == null || ids.Count == 0)
                return false;

            if (!IsIndexFilesExists)
                return false;

            bool result = false;
            lock (insertLockObject)
            {
                IndexWriter indexWriter = null;
                try
                {
                    // APPEND mode needs an existing index, which the check above looks for. Delete
                    // shares insertLockObject with Insert, so only one writer opens the folder at
                    // a time.
                    indexWriter = new IndexWriter(FSDirectory.Open(new DirectoryInfo(PhysicalIndexDirectory)), new IndexWriterConfig(CurrentLuceneVersion, GetChineseAnalyzer()) { OpenMode = OpenMode.APPEND });
                    foreach (var id in ids)
                    {
                        // Each id is matched as its decimal string against idIndexFieldName. Ids
                        // not in the index delete nothing and still leave result true.
                        Term term = new Term(idIndexFieldName, id.ToString());
                        indexWriter.DeleteDocuments(term);
                    }

                    indexWriter.ForceMerge(1);

                    result = true;
                }
                finally
                {
                    if (indexWriter != null)
                        indexWriter.Dispose();
                }
            }
            return result;
        }

        /// <summary>
        /// 更新索引
        /// 提供此方法是因为如果搜索结果对象为复合型，则会导致无法删除对象
        /// </summary>
        /// <param name="objs">Obj Collection</param>
        /// <param name="funcSelectIDs">查询存在索引中的ID值 如有可修改委托 利用ids条件删除索引</param>
        /// <param name="idIndexFieldName">查询条件</param>
        public bool Update(IList<T> objs, Func<IList<T>, IList<int>> funcSelectIDs, string idIndexFieldName)
        {
            if (objs == null || objs.Count == 0)
                return false;

            bool flag = false;
            lock (updateLockObject)
            {
                // The caller's delegate maps the objects to the ids their old documents are stored
                // under.
                var lstIDs = funcSelectIDs.Invoke(objs);
                flag = this.Delete(lstIDs, idIndexFieldName);

                // Inserts after a successful delete, or when there is no index yet, which is one
                // reason Delete returns false. If the id list is empty and an index exists, Delete
                // returns false and nothing is inserted.
                if (flag || !IsIndexFilesExists)
                    flag = Insert(objs);
            }
            return flag;
        }

        /// <summary>
        /// 搜索
        /// </summary>
        /// <param name="searchQuery">用于匹配的查询条件</param>
        /// <param name="filter">用于过滤匹配结果</param>
        /// <param name="sortFields">排序字段，缺省时按相关度排序</param>
        protected SearchResultDataSet<T> Search(Query searchQuery, Filter filter, SortField[] sortFields, int pageIndex, int pageSize)
        {
            Stopwatch sw = new Stopwatch();
            sw.Start();

            IndexReader reader = DirectoryReader.Open(FSDirectory.Open(new DirectoryInfo(PhysicalIndexDirectory)));
            IndexSearcher objSearch = new IndexSearcher(reader);

            Sort sort;
            // Without sort fields, hits are ordered by relevance score.
            if (sortFields != null && sortFields.Length > 0)
                sort = new Sort(sortFields);
            else
                sort = new Sort(SortField.FIELD_SCORE);

            int maxResults = 10000;
            // pageSize is capped at 10000 hits per page.
            if (pageSize > maxResults)
                pageSize = maxResults;
            // pageIndex is 1-based. The collector keeps the top pageIndex*pageSize hits, and the
            // page is what remains after skipping (pageIndex-1)*pageSize. For example, page 3 with
            // size 20 collects 60 hits and returns hits 41 to 60. Document scores are tracked; the
            // max score is not.
            TopFieldCollector topFieldCollector = TopFieldCollector.Create(sort, pageIndex * pageSize, false, true, false, true);
            objSearch.Search(searchQuery, filter, topFieldCollector);

            var docs = topFieldCollector.GetTopDocs().ScoreDocs.Skip((pageIndex - 1) * pageSize);
            SearchResultDataSet<T> ds = new SearchResultDataSet<T>();
            T obj;
            foreach (ScoreDoc hit in docs)
            {
                obj = ConvertDocumentToObj(objSearch.Doc(hit.Doc));
                if (obj != null)
                    ds.Records.Add(obj);
            }
            // Every stored document is loaded through the searcher before the reader is disposed.
            reader.Dispose();

            // TotalHits counts every match, not only the collected ones, so paging can use it as
            // the overall total.
            ds.TotalRecords = topFieldCollector.TotalHits;
            ds.PageIndex = pageIndex;
            ds.PageSize = pageSize;

            sw.Stop();
            // Elapsed time is stored in seconds, so 250 ms becomes 0.25.
            ds.SearchDuration = sw.ElapsedMilliseconds / 1000.0;
            return ds;
        }

        /// <summary>
        /// 搜索
        /// 该方法只用于对特定关键字的批量搜索
        /// 在后台管理，生成简单的统计信息时使用，
        /// </summary>
        /// <param name="searchQuery">用于匹配的查询条件</param>
        /// <param name="filter">用于过滤匹配结果</param>
        /// <param name="sortFields">排序字段</param>
        /// <param name="topNumber">返回的最大数量</param>
        /// <returns></returns>
        protected ICollection<T> Search(Query searchQuery, Filter filter, SortField[] sortFields, int topNumber)
        {
            if (sortFields == null || sortFields.Length <= 0)
                sortFields = new SortField[] { SortField.FIELD_SCORE, new SortField(null, SortFieldType.DOC, true) };

            IndexReader reader = DirectoryReader.Open(FSDirectory.Open(new DirectoryInfo(PhysicalIndexDirectory)));
            IndexSearcher objSearch = new IndexSearcher(reader);
            Sort sort = null;
            if (sortFields != null)
                sort = new Sort(sortFields);
            TopFieldDocs hits = objSearch.Search(searchQuery, filter, topNumber, sort);
            List<T> lst = new List<T>();
            T obj;
            foreach (ScoreDoc hit in hits.ScoreDocs)
            {
                obj = ConvertDocumentToObj(objSearch.Doc(hit.Doc));
                if (obj != null)
                    lst.Add(obj);
            }
            reader.Dispose();

            return lst;
        }

        private PanGu.HighLight.Highlighter highlighter = null;

        /// <summary>
        /// 高亮Highlighter内容
        /// </summary>
        public string HighlighterForKeyWord(string content, string keyWord)
        {
            // The highlighter is built once per manager and reused. It wraps matched terms in a
            // dark-red font tag and uses a fragment size of 256.
            if (highlighter == null)
            {
                highlighter = new PanGu.HighLight.Highlighter(new SimpleHTMLFormatter("<font color=\"#c60a00\">", "</font>"), new Segment());
                highlighter.FragmentSize = 256;
            }

            string value = null;
            // Content of two characters or fewer is not highlighted; MaxNumFragmentsRequired
            // serves as the length threshold here.
            if (!string.IsNullOrEmpty(content) && content.Length > MaxNumFragmentsRequired)
                value = highlighter.GetBestFragment(keyWord, content);

            // When nothing was highlighted, or the content was empty, the content is returned
            // through StringUtils.Trim with a limit of 256.
            return string.IsNullOrEmpty(value) ? StringUtils.Trim(content, 256) : value;
        }
    }
}

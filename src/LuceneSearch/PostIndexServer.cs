/*
 * Static maintenance for the shared post index. Each public method takes one process-wide lock and
 * opens a fresh IndexWriter through OpenWriter. It applies its changes, force-merges to one
 * segment, and disposes the writer, which commits. The methods return false only for null or empty
 * input, otherwise true; exceptions propagate to the caller. Insert adds documents without
 * checking for existing ones, Update replaces by UniqueID term, and Delete removes by UniqueID
 * term. All three depend on UniqueID being indexed untokenized in ConvertPostSearchItemToDocument.
 */
using System.Collections.Generic;
using System.IO;
using Lucene.Net.Documents;
using Lucene.Net.Index;
using Lucene.Net.Store;
using Lucene.Net.Util;
using DalroNia.Configuration;
using DalroNia.LuceneSearch.Analysis;

namespace DalroNia.LuceneSearch
{
    /// <summary>
    /// 内容索引（各应用共用）的维护：加入、更新、删除 PostSearchItem
    /// </summary>
    public static class PostIndexServer
    {
        /// <summary>
        /// Lucene permits one open IndexWriter per directory, so the lock keeps calls in this
        /// process from racing for the index's write lock.
        /// </summary>
        private static readonly object lockObject = new object();

        /// <summary>
        /// 加入索引（索引不存在时创建）
        /// </summary>
        public static bool Insert(IList<PostSearchItem> items)
        {
            if (items == null || items.Count == 0)
                return false;

            lock (lockObject)
            {
                using (IndexWriter writer = OpenWriter())
                {
                    foreach (PostSearchItem item in items)
                    {
                        // Null entries are skipped silently, and the method still returns true.
                        if (item != null)
                            writer.AddDocument(ConvertPostSearchItemToDocument(item));
                    }
                    // ForceMerge(1) rewrites the whole index into a single segment on every call,
                    // so its cost grows with the index size, not with the batch size.
                    writer.ForceMerge(1);
                }
            }
            return true;
        }

        /// <summary>
        /// 更新索引：按 UniqueID 删除后重新加入
        /// </summary>
        public static bool Update(IList<PostSearchItem> items)
        {
            if (items == null || items.Count == 0)
                return false;

            lock (lockObject)
            {
                using (IndexWriter writer = OpenWriter())
                {
                    foreach (PostSearchItem item in items)
                    {
                        if (item != null)
                            writer.UpdateDocument(new Term(PostIndexFields.UniqueID, item.UniqueID), ConvertPostSearchItemToDocument(item));
                    }
                    writer.ForceMerge(1);
                }
            }
            return true;
        }

        /// <summary>
        /// 按 UniqueID 删除索引
        /// </summary>
        public static bool Delete(string[] uniqueIDs)
        {
            if (uniqueIDs == null || uniqueIDs.Length == 0)
                return false;

            lock (lockObject)
            {
                using (IndexWriter writer = OpenWriter())
                {
                    foreach (string uniqueID in uniqueIDs)
                        writer.DeleteDocuments(new Term(PostIndexFields.UniqueID, uniqueID));
                    writer.ForceMerge(1);
                }
            }
            return true;
        }

        /// <summary>
        /// 打开内容索引的 IndexWriter（目录或索引不存在时创建）
        /// </summary>
        private static IndexWriter OpenWriter()
        {
            SearchConfiguration configuration = SearchConfiguration.Instance();
            // CreateDirectory does nothing if the directory exists, so a first write can create
            // the index from nothing.
            System.IO.Directory.CreateDirectory(configuration.PostIndexDirectory);
            // The analyzer applies only to TextField values. StringField values are indexed as
            // single tokens without analysis.
            IndexWriterConfig writerConfig = new IndexWriterConfig(LuceneVersion.LUCENE_48, new ThesaurusAnalyzer());
            writerConfig.OpenMode = OpenMode.CREATE_OR_APPEND;
            // Documents buffered in memory before a new segment is flushed.
            writerConfig.MaxBufferedDocs = configuration.MinMergeDocs;
            LogByteSizeMergePolicy mergePolicy = new LogByteSizeMergePolicy();
            // MergeFactor is how many segments are merged at a time. Segments with more than
            // MaxMergeDocs documents are left out of normal merges.
            mergePolicy.MergeFactor = configuration.MergeFactor;
            mergePolicy.MaxMergeDocs = configuration.MaxMergeDocs;
            writerConfig.MergePolicy = mergePolicy;
            // FSDirectory.Open picks a directory implementation suited to the platform.
            return new IndexWriter(FSDirectory.Open(new DirectoryInfo(configuration.PostIndexDirectory)), writerConfig);
        }

        /// <summary>
        /// 把 PostSearchItem 转换成 Document：编号、状态、日期不分词，标题、正文、标签分词
        /// </summary>
        private static Document ConvertPostSearchItemToDocument(PostSearchItem item)
        {
            Document doc = new Document();
            // StringField keeps "3-42" as one exact term. Analyzed text could split at the hyphen,
            // and then Update and Delete would find nothing.
            doc.Add(new StringField(PostIndexFields.UniqueID, item.UniqueID ?? string.Empty, Field.Store.YES));
            doc.Add(new StringField(PostIndexFields.ApplicationID, item.ApplicationID.ToString(), Field.Store.YES));
            doc.Add(new StringField(PostIndexFields.UserID, item.UserID.ToString(), Field.Store.YES));
            if (item.RelativeUserIDs != null)
            {
                foreach (int userID in item.RelativeUserIDs)
                {
                    // Skips the owner, who is already added and stored above.
                    if (userID != item.UserID)
                        doc.Add(new StringField(PostIndexFields.UserID, userID.ToString(), Field.Store.NO));
                }
            }
            doc.Add(new StringField(PostIndexFields.ClubID, item.ClubID.ToString(), Field.Store.YES));
            doc.Add(new StringField(PostIndexFields.SectionID, item.SectionID.ToString(), Field.Store.YES));
            // SectionName and Author are StringFields, so only exact whole values match.
            // UserCategoryName is a TextField and is tokenized.
            doc.Add(new StringField(PostIndexFields.SectionName, item.SectionName ?? string.Empty, Field.Store.YES));
            doc.Add(new StringField(PostIndexFields.SiteCategoryID, item.SiteCategoryID.ToString(), Field.Store.YES));
            doc.Add(new StringField(PostIndexFields.UserCategoryID, item.UserCategoryID.ToString(), Field.Store.YES));
            doc.Add(new TextField(PostIndexFields.UserCategoryName, item.UserCategoryName ?? string.Empty, Field.Store.YES));
            doc.Add(new StringField(PostIndexFields.ThreadID, item.ThreadID.ToString(), Field.Store.YES));
            doc.Add(new StringField(PostIndexFields.PostID, item.PostID.ToString(), Field.Store.YES));
            doc.Add(new StringField(PostIndexFields.SubjectPrefixID, item.SubjectPrefixID.ToString(), Field.Store.YES));
            doc.Add(new StringField(PostIndexFields.Author, item.Author ?? string.Empty, Field.Store.YES));
            doc.Add(new TextField(PostIndexFields.Subject, item.Subject ?? string.Empty, Field.Store.YES));
            doc.Add(new TextField(PostIndexFields.Body, item.Body ?? string.Empty, Field.Store.YES));
            if (item.Tags != null)
            {
                // Each tag is analyzed as its own field value. TagKeywords joins them with spaces,
                // so tags {"a","b c"} give "a b c".
                foreach (string tag in item.Tags)
                    doc.Add(new TextField(PostIndexFields.Tags, tag, Field.Store.YES));
                doc.Add(new TextField(PostIndexFields.TagKeywords, string.Join(" ", item.Tags), Field.Store.NO));
            }
            // bool.ToString gives "True" or "False". Lowercasing stores "true" or "false", so
            // queries must use lowercase.
            doc.Add(new StringField(PostIndexFields.IsPublic, item.IsPublic.ToString().ToLower(), Field.Store.YES));
            doc.Add(new StringField(PostIndexFields.IsEssential, item.IsEssential.ToString().ToLower(), Field.Store.YES));
            // The enum is stored as its numeric value, so filters must compare the number.
            doc.Add(new StringField(PostIndexFields.AuditingStatus, ((int)item.AuditingStatus).ToString(), Field.Store.YES));
            // DAY resolution writes a "yyyyMMdd" string. The time of day is dropped, and string
            // order matches date order for range queries.
            doc.Add(new StringField(PostIndexFields.PostDate, DateTools.DateToString(item.PostDate, DateResolution.DAY), Field.Store.YES));
            doc.Add(new StringField(PostIndexFields.LastUpdatedDate, DateTools.DateToString(item.LastUpdatedDate, DateResolution.DAY), Field.Store.YES));
            return doc;
        }
    }
}

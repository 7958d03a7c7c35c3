/*
 * Defines the abstract data-access contract for file sections and file threads and shares one
 * implementation across the process. Instance builds it lazily from the FileDataProvider entry of
 * the configured providers. The FileThreads and FileSections facades call through it, and
 * subclasses turn each reader row into a FileThread with the populate helper.
 */
using System;
using System.Collections.Generic;
using System.Data;
using DalroNia.Common;
using DalroNia.Configuration;

namespace DalroNia.File
{
    /// <summary>
    /// 文件数据访问提供程序
    /// </summary>
    public abstract class FileDataProvider
    {
        /// <summary>
        /// 提供程序名称
        /// </summary>
        public static readonly string FileDataProviderName = "FileDataProvider";
        private static FileDataProvider _defaultInstance = null;
        private static readonly object sync = new object();

        /// <summary>
        /// 获取实例
        /// </summary>
        public static FileDataProvider Instance()
        {
            // Double-checked locking lets only one thread build the provider, and later calls skip
            // the lock. If the configured type is not a FileDataProvider, the cast yields null,
            // nothing is cached and the next call tries again.
            if (_defaultInstance == null)
            {
                lock (sync)
                {
                    if (_defaultInstance == null)
                        _defaultInstance = DataProviders.CreateInstance(PRIBENIXConfig.Instance().Providers[FileDataProviderName]) as FileDataProvider;
                }
            }
            return _defaultInstance;
        }

        #region 文件空间

        /// <summary>
        /// 创建文件空间
        /// </summary>
        public abstract void CreateSection(FileSection section);

        #endregion

        #region 文件

        /// <summary>
        /// 获取文件
        /// </summary>
        public abstract FileThread GetThread(int threadID);

        /// <summary>
        /// 按查询条件获取文件
        /// </summary>
        public abstract PagingDataSet<FileThread> GetThreads(FileThreadQuery query);

        /// <summary>
        /// 后台获取文件
        /// </summary>
        public abstract PagingDataSet<FileThread> GetThreadsForAdmin(int pageSize, int pageIndex, AuditingStatusesForDisplay? auditingStatusForDisplay, int userID, string keywords);

        #endregion

        #region Populate

        /// <summary>
        /// 从IDataReader读取文件
        /// </summary>
        protected static FileThread PopulateFileThreadFromIDataReader(IDataReader dr)
        {
            // Columns are read by name and must all be present in the row. Numeric, boolean and
            // date columns must be non-null, since Convert throws on DBNull, while string columns
            // map DBNull to an empty string. Summary is not read.
            FileThread thread = new FileThread();
            thread.ThreadID = Convert.ToInt32(dr["ThreadID"]);
            thread.OwnerUserID = Convert.ToInt32(dr["OwnerUserID"]);
            thread.Author = Convert.ToString(dr["Author"]);
            thread.Subject = Convert.ToString(dr["Subject"]);
            thread.Body = Convert.ToString(dr["Body"]);
            thread.UserCategoryID = Convert.ToInt32(dr["UserCategoryID"]);
            thread.SiteCategoryID = Convert.ToInt32(dr["SiteCategoryID"]);
            thread.PrivacyStatus = (PrivacyStatuses)Convert.ToInt32(dr["PrivacyStatus"]);
            thread.AuditingStatus = (AuditingStatuses)Convert.ToInt32(dr["AuditingStatus"]);
            thread.IsEssential = Convert.ToBoolean(dr["IsEssential"]);
            thread.PostDate = Convert.ToDateTime(dr["PostDate"]);
            thread.LastRepliedDate = Convert.ToDateTime(dr["LastRepliedDate"]);
            thread.ContentSize = Convert.ToInt64(dr["ContentSize"]);
            thread.UserHostAddress = Convert.ToString(dr["UserHostAddress"]);
            thread.DownloadCount = Convert.ToInt32(dr["DownloadCount"]);
            // Tags are stored comma-joined and empty entries are dropped, so "a,,b" yields [a, b]
            // and an empty or null column yields an empty list.
            string tags = Convert.ToString(dr["Tags"]);
            thread.UserTags = new List<string>(tags.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
            return thread;
        }

        #endregion
    }
}

/*
 * Declares the storage operations for mini-blog threads, comments and per-user sections, and
 * supplies one shared implementation picked by the provider entry named MiniBlogDataProviderName.
 * The static Populate helpers turn a data reader row into a MiniBlogThread, MiniBlogComment or
 * MiniBlogSection by column name, so any implementation's procedures must return those columns;
 * the SQL provider calls them from its Get methods.
 */
using System;
using System.Collections.Generic;
using System.Data;
using DalroNia.Common;
using DalroNia.Configuration;

namespace DalroNia.MiniBlog
{
    /// <summary>
    /// 迷你博客数据提供者（MiniBlogs 调用的成员）
    /// </summary>
    public abstract class MiniBlogDataProvider
    {
        #region Instance

        public static readonly string MiniBlogDataProviderName = "MiniBlogDataProvider";

        private static MiniBlogDataProvider _defaultInstance = null;

        /// <summary>
        /// Runs once, the first time the type is used, so configuration is read and the provider
        /// built before Instance or any Populate helper runs; an exception here surfaces as a
        /// TypeInitializationException and leaves the type unusable in that application domain. If
        /// the created object is not a MiniBlogDataProvider the cast leaves the instance null.
        /// </summary>
        static MiniBlogDataProvider()
        {
            Provider pd = PRIBENIXConfig.Instance().Providers[MiniBlogDataProviderName];
            _defaultInstance = DataProviders.CreateInstance(pd) as MiniBlogDataProvider;
        }

        /// <summary>
        /// Returns the instance built in the static constructor without locking or re-reading
        /// configuration.
        /// </summary>
        public static MiniBlogDataProvider Instance()
        {
            return _defaultInstance;
        }

        #endregion

        #region Thread

        public abstract void CreateThread(MiniBlogThread thread);

        public abstract void DeleteThread(int threadID);

        public abstract void UpdateThreadAuditingStatuses(List<int> threadIDs, AuditingStatuses auditingStatus);

        public abstract MiniBlogThread GetThread(int threadID);

        public abstract PagingDataSet<MiniBlogThread> GetThreads(MiniBlogThreadQuery query);

        #endregion

        #region Comment

        public abstract void CreateComment(MiniBlogComment comment);

        public abstract void DeleteComment(int commentID);

        public abstract void UpdateCommentAuditingStatuses(List<int> commentIDs, AuditingStatuses auditingStatus);

        public abstract MiniBlogComment GetComment(int commentID);

        public abstract PagingDataSet<MiniBlogComment> GetComments(MiniBlogCommentQuery query);

        #endregion

        #region Section

        public abstract MiniBlogSection GetSection(int ownerUserID, bool autoCreateIfNotExists);

        public abstract void DeleteUser(int userID);

        #endregion

        #region Populate

        public static MiniBlogThread PopulateThreadFromIDataReader(IDataReader dr)
        {
            MiniBlogThread thread = new MiniBlogThread();
            // Convert.ToInt32 and Convert.ToDateTime throw on a database null, while
            // Convert.ToString turns one into an empty string, so only the text columns may be
            // null.
            thread.ThreadID = Convert.ToInt32(dr["ThreadID"]);
            thread.OwnerUserID = Convert.ToInt32(dr["OwnerUserID"]);
            thread.UserID = Convert.ToInt32(dr["UserID"]);
            thread.Author = Convert.ToString(dr["Author"]);
            thread.Body = Convert.ToString(dr["Body"]);
            thread.AuditingStatus = (AuditingStatuses)Convert.ToInt32(dr["AuditingStatus"]);
            thread.PostMode = (PostModes)Convert.ToInt32(dr["PostMode"]);
            thread.PostSource = Convert.ToString(dr["PostSource"]);
            thread.ReplyCount = Convert.ToInt32(dr["ReplyCount"]);
            thread.DateCreated = Convert.ToDateTime(dr["DateCreated"]);
            return thread;
        }

        public static MiniBlogComment PopulateCommentFromIDataReader(IDataReader dr)
        {
            MiniBlogComment comment = new MiniBlogComment();
            comment.CommentID = Convert.ToInt32(dr["CommentID"]);
            comment.ThreadID = Convert.ToInt32(dr["ThreadID"]);
            comment.OwnerUserID = Convert.ToInt32(dr["OwnerUserID"]);
            comment.UserID = Convert.ToInt32(dr["UserID"]);
            comment.Author = Convert.ToString(dr["Author"]);
            comment.Body = Convert.ToString(dr["Body"]);
            comment.AuditingStatus = (AuditingStatuses)Convert.ToInt32(dr["AuditingStatus"]);
            comment.PostMode = (PostModes)Convert.ToInt32(dr["PostMode"]);
            comment.PostSource = Convert.ToString(dr["PostSource"]);
            comment.DateCreated = Convert.ToDateTime(dr["DateCreated"]);
            return comment;
        }

        public static MiniBlogSection PopulateSectionFromIDataReader(IDataReader dr)
        {
            MiniBlogSection section = new MiniBlogSection();
            section.OwnerUserID = Convert.ToInt32(dr["OwnerUserID"]);
            section.IsActive = Convert.ToBoolean(dr["IsActive"]);
            // MostRecentThreadDate is the one column tested for DBNull; when null the property
            // keeps whatever MiniBlogSection gives it by default, while MostRecentThreadID and the
            // counts still need non-null values.
            if (dr["MostRecentThreadDate"] != DBNull.Value)
                section.MostRecentThreadDate = Convert.ToDateTime(dr["MostRecentThreadDate"]);
            section.MostRecentThreadBody = Convert.ToString(dr["MostRecentThreadBody"]);
            section.MostRecentThreadID = Convert.ToInt32(dr["MostRecentThreadID"]);
            section.ThreadCount = Convert.ToInt32(dr["ThreadCount"]);
            section.CommentCount = Convert.ToInt32(dr["CommentCount"]);
            return section;
        }

        #endregion
    }
}

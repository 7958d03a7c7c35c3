/*
 * Carries the filter, paging and sort settings of a file comment lookup and turns them into a
 * cache key. By default it asks for the public-display auditing statuses read from the site
 * settings when the object is built, any approval status, and no owner, thread or user filter.
 * Results come newest first, twenty per page, without paging.
 */
using System;
using DalroNia.Utils;
using DalroNia.Common;
using DalroNia.Configuration;

namespace DalroNia.File
{
    public class FileCommentQuery
    {
        /// <summary>
        /// Owner user id → Sub_Threads.OwnerUserID
        /// </summary>
        public int OwnerUserID = -1;

        /// <summary>
        /// 主题ID → Sub_Threads.ThreadID
        /// </summary>
        public int ThreadID = -1;

        /// <summary>
        /// 管理后台的查询条件会用到，录入了内容的状态
        /// </summary>
        public AuditingStatusesForDisplay? AuditingStatusForDisplay = new AuditingStatusesForDisplay?(SiteSettingsManager.GetSiteSettings().AuditingStatusesForPublicDisplay);

        /// <summary>
        /// 审核状态
        /// </summary>
        public ApprovalStatuses? ApproveStatus = null;

        /// <summary>
        /// 查询某个用户是否在1天之内发表评论只能给出一个UserID
        /// </summary>
        public int UserID = -1;

        /// <summary>
        /// 关键字
        /// </summary>
        private string bodyKeywords = String.Empty;
        public string BodyKeywords
        {
            // Each read passes the stored text through StringUtils.StripSQLInjection, so CacheKey
            // and every consumer see the stripped form while the setter keeps the raw value.
            get { return StringUtils.StripSQLInjection(bodyKeywords); }
            set { bodyKeywords = value; }
        }

        private int pageIndex = 1;
        public int PageIndex
        {
            // Values below 1 read back as 1, so setting 0 or -3 still yields page 1; the field
            // itself keeps whatever was set.
            get { if (pageIndex < 1) return 1; else return pageIndex; }
            set { pageIndex = value; }
        }
    
        public int PageSize = 20;

        /// <summary>
        /// 默认发表时间排序
        /// </summary>
        public FileCommentsSortBy SortBy = FileCommentsSortBy.PostDate;

        public SortOrder SortOrder = SortOrder.Descending;

        public bool EnablePaging = false;

        public int MaxRecords = -1;

        public string CacheKey
        {
            get
            {
                // Every filter and paging field goes into the key, so queries that differ in any
                // of them get separate entries. A null nullable field formats as an empty string,
                // and the IP slot holds EnablePaging.
                return string.Format(
                    "FileComments::OwnerUserID:{0}-ThreadID:{1}-AuditingStatusForDisplay:{2}-ApproveStatus:{3}-UserID:{4}-BodyKeywords:{5}-PI:{6}-PS:{7}-SB:{8}-SO:{9}-IP:{10}-MaxRecords:{11}"
                    , OwnerUserID
                    , ThreadID
                    , AuditingStatusForDisplay.ToString()
                    , ApproveStatus.ToString()
                    , UserID
                    , BodyKeywords
                    , PageIndex
                    , PageSize
                    , (int)SortBy
                    , (int)SortOrder
                    , EnablePaging
                    ,MaxRecords
                    );
            }
        }
    }
}

using System;

namespace DalroNia.Common
{
    /// <summary>
    /// 站点的应用：启用状态、内容统计与公开显示的审核状态
    /// </summary>
    [Serializable]
    public class Application
    {
        /// <summary>
        /// 应用ID
        /// </summary>
        public int ApplicationID { get; set; }

        /// <summary>
        /// 是否启用
        /// </summary>
        public bool IsEnabled { get; set; }

        /// <summary>
        /// 内容总数
        /// </summary>
        public int TotalCount { get; set; }

        /// <summary>
        /// 最近24小时新增的内容数
        /// </summary>
        public int CountInPast24Hours { get; set; }

        /// <summary>
        /// 公开显示的内容的审核状态
        /// </summary>
        public AuditingStatusesForDisplay AuditingStatusForPublicDisplay
        {
            // This is read from the site settings on every get. ApplicationID is not used, so
            // every application reports the same value.
            get { return SiteSettingsManager.GetSiteSettings().AuditingStatusesForPublicDisplay; }
        }
    }
}

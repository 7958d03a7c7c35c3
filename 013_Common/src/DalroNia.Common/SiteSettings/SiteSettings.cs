using System;

namespace DalroNia.Common
{
    /// <summary>
    /// 站点设置（以XML保存在数据库中）
    /// </summary>
    [Serializable]
    public class SiteSettings
    {
        public SiteSettings()
        {
            SiteName = "PRIBENIX";
            Language = "zh-CN";
            SiteTimezone = 8;
            ServerTimezone = 8;
            DateFormat = "yyyy-MM-dd";
            EnableAnonymousBrowse = true;
            ManageTheme = "default";
            ManageThemeAppearance = "default";
            DatabaseQuotaIntervalValue = 5;
        }

        /// <summary>
        /// 站点名称
        /// </summary>
        public string SiteName { get; set; }

        /// <summary>
        /// 站点默认语言
        /// </summary>
        public string Language { get; set; }

        /// <summary>
        /// 站点时区
        /// </summary>
        public double SiteTimezone { get; set; }

        /// <summary>
        /// 服务器时区
        /// </summary>
        public double ServerTimezone { get; set; }

        /// <summary>
        /// 日期格式
        /// </summary>
        public string DateFormat { get; set; }

        /// <summary>
        /// 管理员邮箱
        /// </summary>
        public string AdminEmailAddress { get; set; }

        /// <summary>
        /// 系统邮件的发件地址
        /// </summary>
        public string NoReplyEmailAddress { get; set; }

        /// <summary>
        /// 是否允许匿名浏览
        /// </summary>
        public bool EnableAnonymousBrowse { get; set; }

        /// <summary>
        /// 站点是否暂停访问
        /// </summary>
        public bool IsPause { get; set; }

        /// <summary>
        /// 是否启用积分
        /// </summary>
        public bool EnablePoints { get; set; }

        /// <summary>
        /// 用户等级每升（降）一级，存储空间配额增加（减少）的量（MB）
        /// </summary>
        public int DatabaseQuotaIntervalValue { get; set; }

        /// <summary>
        /// 后台管理的主题
        /// </summary>
        public string ManageTheme { get; set; }

        /// <summary>
        /// 后台管理的皮肤
        /// </summary>
        public string ManageThemeAppearance { get; set; }

        /// <summary>
        /// 公开显示的内容的审核状态
        /// </summary>
        public AuditingStatusesForDisplay AuditingStatusesForPublicDisplay { get; set; } = AuditingStatusesForDisplay.ForDisplay;

        /// <summary>
        /// 是否记录发帖人的IP
        /// </summary>
        public bool EnableTrackPostsByIP { get; set; } = true;

        /// <summary>
        /// 是否启用敏感词过滤
        /// </summary>
        public bool EnableCensorship { get; set; } = true;

        /// <summary>
        /// 动态中的链接是否在新窗口打开
        /// </summary>
        public bool OpenNewWindowInUserActivity { get; set; }
    }
}

/*
 * A serializable bag of site-wide options, from naming and time zones to auditing, watermark and
 * image-size limits, with no behaviour beyond defaults. SiteSettingsManager turns an instance into
 * XML with XmlSerializer and back again. On reading, XmlSerializer calls the parameterless
 * constructor first and then assigns only the elements present in the stored XML. So the defaults
 * set here and in the field initializers survive for any setting that older stored XML does not
 * contain.
 */
using System;

namespace DalroNia.Common
{
    /// <summary>
    /// 站点设置（以XML保存在数据库中）
    /// </summary>
    [Serializable]
    public class SiteSettings
    {
        /// <summary>
        /// These values are also what SiteSettingsManager returns when there is no connection
        /// string or no stored XML. Field initializers run before this body, so both kinds of
        /// default are in place by the time it finishes.
        /// </summary>
        public SiteSettings()
        {
            SiteName = "PRIBENIX";
            Language = "zh-CN";
            // Both time zones are doubles, so a non-integer value such as 5.5 can be stored. The
            // default for each is 8.
            SiteTimezone = 8;
            ServerTimezone = 8;
            DateFormat = "yyyy-MM-dd";
            EnableAnonymousBrowse = true;
            ManageTheme = "default";
            ManageThemeAppearance = "default";
            // This is the default step per level change. With 5, a user three levels higher would
            // get 3 × 5 = 15 more, per the meaning given in its summary.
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

        #region 应用支撑服务（审核、水印、广告位及友情链接图片）

        /// <summary>
        /// The initializer makes ForDisplay the value whenever the stored XML has no element for
        /// this property.
        /// </summary>
        private AuditingStatusesForDisplay auditingStatusesForPublicDisplay = AuditingStatusesForDisplay.ForDisplay;
        /// <summary>
        /// 公开显示内容的审核状态
        /// </summary>
        public AuditingStatusesForDisplay AuditingStatusesForPublicDisplay
        {
            get { return auditingStatusesForPublicDisplay; }
            set { auditingStatusesForPublicDisplay = value; }
        }

        /// <summary>
        /// 审核严格程度（AuditingStrictDegrees 的值，0 为不审核）：内容要求的程度不超过它时需要审核
        /// </summary>
        public int AuditingStrictDegree { get; set; }

        /// <summary>
        /// 水印类型
        /// </summary>
        public WatermarkTypes WatermarkType { get; set; }

        /// <summary>
        /// The default minimum size is 300 × 300, and the setters accept any int. Nothing here
        /// checks that the value is positive.
        /// </summary>
        private int watermarkMinWidth = 300;
        /// <summary>
        /// 加水印的图片最小宽度
        /// </summary>
        public int WatermarkMinWidth
        {
            get { return watermarkMinWidth; }
            set { watermarkMinWidth = value; }
        }

        private int watermarkMinHeight = 300;
        /// <summary>
        /// 加水印的图片最小高度
        /// </summary>
        public int WatermarkMinHeight
        {
            get { return watermarkMinHeight; }
            set { watermarkMinHeight = value; }
        }

        /// <summary>
        /// 水印文字
        /// </summary>
        public string WatermarkText { get; set; }

        /// <summary>
        /// The default is position 9. The setter does not enforce the 1–9 range named in the
        /// summary, so deserialized or assigned values outside it are kept as given.
        /// </summary>
        private int watermarkPosition = 9;
        /// <summary>
        /// 水印位置（九宫格 1-9）
        /// </summary>
        public int WatermarkPosition
        {
            get { return watermarkPosition; }
            set { watermarkPosition = value; }
        }

        /// <summary>
        /// The default is 60. Like quality below, it is not clamped to 0–100 here.
        /// </summary>
        private int watermarkAlpha = 60;
        /// <summary>
        /// 水印不透明度（0-100）
        /// </summary>
        public int WatermarkAlpha
        {
            get { return watermarkAlpha; }
            set { watermarkAlpha = value; }
        }

        /// <summary>
        /// The default is 90, and the value is stored unchecked.
        /// </summary>
        private int watermarkQuality = 90;
        /// <summary>
        /// 加水印后的图片质量（0-100）
        /// </summary>
        public int WatermarkQuality
        {
            get { return watermarkQuality; }
            set { watermarkQuality = value; }
        }

        /// <summary>
        /// 水印图片的物理路径
        /// </summary>
        public string WatermarkImagePhysicalPath { get; set; }

        /// <summary>
        /// Advertising-position images default to a maximum of 600 × 400.
        /// </summary>
        private int advertisingPositionImageMaxWidth = 600;
        /// <summary>
        /// 广告位示意图的最大宽度
        /// </summary>
        public int AdvertisingPositionImageMaxWidth
        {
            get { return advertisingPositionImageMaxWidth; }
            set { advertisingPositionImageMaxWidth = value; }
        }

        private int advertisingPositionImageMaxHeight = 400;
        /// <summary>
        /// 广告位示意图的最大高度
        /// </summary>
        public int AdvertisingPositionImageMaxHeight
        {
            get { return advertisingPositionImageMaxHeight; }
            set { advertisingPositionImageMaxHeight = value; }
        }

        /// <summary>
        /// Link images default to a maximum of 88 × 31.
        /// </summary>
        private int linkImageMaxWidth = 88;
        /// <summary>
        /// 友情链接图片的最大宽度
        /// </summary>
        public int LinkImageMaxWidth
        {
            get { return linkImageMaxWidth; }
            set { linkImageMaxWidth = value; }
        }

        private int linkImageMaxHeight = 31;
        /// <summary>
        /// 友情链接图片的最大高度
        /// </summary>
        public int LinkImageMaxHeight
        {
            get { return linkImageMaxHeight; }
            set { linkImageMaxHeight = value; }
        }

        #endregion

        /// <summary>
        /// 是否记录发帖人的IP
        /// </summary>
        public bool EnableTrackPostsByIP { get; set; } = true;

        /// <summary>
        /// 是否启用敏感词过滤
        /// </summary>
        public bool EnableCensorship { get; set; } = true;

        /// <summary>
        /// 用户动态中的链接是否在新窗口打开
        /// </summary>
        public bool OpenNewWindowInUserActivity { get; set; }

        /// <summary>
        /// 站点标识（RSS 项的 guid 以它开头）
        /// </summary>
        public string SiteKey { get; set; } = "PRIBENIX";

        /// <summary>
        /// 是否允许匿名用户发帖（如活动留言）
        /// </summary>
        public bool EnableAnonymousPosting { get; set; }
    }
}

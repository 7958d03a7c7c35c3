using System;
using System.Collections.Generic;
using DalroNia.Common;

namespace DalroNia.File
{
    /// <summary>
    /// 文件
    /// </summary>
    [Serializable]
    public class FileThread
    {
        #region 属性

        /// <summary>
        /// 文件ID
        /// </summary>
        public int ThreadID { get; set; }

        /// <summary>
        /// 上传者UserID
        /// </summary>
        public int OwnerUserID { get; set; }

        /// <summary>
        /// 上传者
        /// </summary>
        public string Author { get; set; }

        /// <summary>
        /// 标题
        /// </summary>
        public string Subject { get; set; }

        /// <summary>
        /// 内容
        /// </summary>
        public string Body { get; set; }

        /// <summary>
        /// 摘要（搜索结果中为高亮后的内容片段）
        /// </summary>
        public string Summary { get; set; }

        /// <summary>
        /// 持久化时传递的内容
        /// </summary>
        public string BodyForDataTransmission
        {
            // Alias of Body: writing either changes both.
            get { return Body; }
            set { Body = value; }
        }

        /// <summary>
        /// 用户类别ID
        /// </summary>
        public int UserCategoryID { get; set; }

        /// <summary>
        /// 站点类别ID
        /// </summary>
        public int SiteCategoryID { get; set; }

        /// <summary>
        /// 用户标签
        /// </summary>
        public List<string> UserTags { get; set; }

        /// <summary>
        /// 隐私状态
        /// </summary>
        public PrivacyStatuses PrivacyStatus { get; set; }

        /// <summary>
        /// 是否公开
        /// </summary>
        public bool IsPublic
        {
            // Only Public counts as public; every other status does not.
            get { return PrivacyStatus == PrivacyStatuses.Public; }
        }

        /// <summary>
        /// 审核状态
        /// </summary>
        public AuditingStatuses AuditingStatus { get; set; }

        /// <summary>
        /// 是否精华
        /// </summary>
        public bool IsEssential { get; set; }

        /// <summary>
        /// 上传日期
        /// </summary>
        public DateTime PostDate { get; set; }

        /// <summary>
        /// 最后回复日期
        /// </summary>
        public DateTime LastRepliedDate { get; set; }

        /// <summary>
        /// 文件大小（字节）
        /// </summary>
        public long ContentSize { get; set; }

        /// <summary>
        /// 上传者IP
        /// </summary>
        public string UserHostAddress { get; set; }

        /// <summary>
        /// 下载次数
        /// </summary>
        public int DownloadCount { get; set; }

        #endregion

        /// <summary>
        /// 获取内容
        /// </summary>
        /// <param name="isFullParse">是否完全解析</param>
        public string GetBody(bool isFullParse)
        {
            // Never returns null: a null Body gives an empty string.
            return Body ?? string.Empty;
        }
    }
}

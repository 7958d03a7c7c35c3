using System;

namespace DalroNia.Common
{
    /// <summary>
    /// 举报
    /// </summary>
    [Serializable]
    public class ImpeachReport
    {
        /// <summary>
        /// 举报ID
        /// </summary>
        public int ReportID { get; set; }

        /// <summary>
        /// 举报人UserID
        /// </summary>
        public int ReporterUserID { get; set; }

        /// <summary>
        /// 举报人
        /// </summary>
        public string Reporter { get; set; }

        /// <summary>
        /// 被举报内容的地址
        /// </summary>
        public string OriginalUrl { get; set; }

        /// <summary>
        /// 举报说明
        /// </summary>
        public string Remark { get; set; }

        /// <summary>
        /// 是否已处理
        /// </summary>
        public bool IsCompleted { get; set; }

        /// <summary>
        /// 举报时间
        /// </summary>
        public DateTime DateCreated { get; set; }
    }
}

using System;

namespace DalroNia.Common
{
    /// <summary>
    /// 收件箱查询
    /// </summary>
    [Serializable]
    public class PrivateMessageInboxItemQuery
    {
        /// <summary>
        /// 收件人UserID
        /// </summary>
        public int UserID { get; set; }

        /// <summary>
        /// 每页条数
        /// </summary>
        public int PageSize { get; set; }

        /// <summary>
        /// 页码（从1开始）
        /// </summary>
        public int PageIndex { get; set; }
    }
}

/*
 * Holds a club's stored fields, with further values carried by the inherited ExtendedAttributes;
 * ClubDataProvider builds it from a data reader row and Clubs keeps it in the cache.
 */
using System;

using DalroNia.Common;

namespace DalroNia.Club
{
    /// <summary>
    /// 群组
    /// </summary>
    [Serializable]
    public class Club : ExtendedAttributes
    {
        #region 属性

        /// <summary>
        /// 群组ID
        /// </summary>
        public int ClubID { get; set; }

        /// <summary>
        /// 群组名称
        /// </summary>
        public string ClubName { get; set; }

        /// <summary>
        /// 群组域名（~/c/{DomainName}）
        /// </summary>
        public string DomainName { get; set; }

        /// <summary>
        /// 创建者
        /// </summary>
        public int OwnerUserID { get; set; }

        /// <summary>
        /// Starts as true, so a club built in code is public until set otherwise; ClubPermission
        /// lets anyone view a public club.
        /// </summary>
        private bool isPublic = true;
        /// <summary>
        /// 是否公开（不公开时只有成员可以访问）
        /// </summary>
        public bool IsPublic
        {
            get { return isPublic; }
            set { isPublic = value; }
        }

        /// <summary>
        /// Starts as true; a club read from the database takes the stored value instead.
        /// </summary>
        private bool isEnabled = true;
        /// <summary>
        /// 是否启用
        /// </summary>
        public bool IsEnabled
        {
            get { return isEnabled; }
            set { isEnabled = value; }
        }

        /// <summary>
        /// Starts as Success, so a club built in code counts as approved unless the caller changes
        /// it.
        /// </summary>
        private AuditingStatuses auditingStatus = AuditingStatuses.Success;
        /// <summary>
        /// 审核状态
        /// </summary>
        public AuditingStatuses AuditingStatus
        {
            get { return auditingStatus; }
            set { auditingStatus = value; }
        }

        /// <summary>
        /// 论坛分区选项
        /// </summary>
        public ForumGroupOptions ForumGroupOption { get; set; }

        /// <summary>
        /// 访问次数
        /// </summary>
        public int HitTimes { get; set; }

        #endregion
    }
}

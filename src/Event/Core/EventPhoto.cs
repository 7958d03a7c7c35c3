/*
 * Event photo modelled as an Attachment whose AssociateID holds the owning event's ID. It adds
 * author, description, host address, auditing status and a storage provider name. EventPhotos and
 * the SQL provider fill and persist these fields.
 */
using System;
using System.Web;
using DalroNia.Application;
using DalroNia.Common;

namespace DalroNia.Event
{
    /// <summary>
    /// 活动照片（活动的附件，AssociateID 为活动ID）
    /// </summary>
    [Serializable]
    public class EventPhoto : Attachment
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="storageProviderName">存储提供者名称</param>
        /// <param name="postedFile">上传的文件（可为null）</param>
        public EventPhoto(string storageProviderName, HttpPostedFileBase postedFile)
        {
            StorageProviderName = storageProviderName;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public EventPhoto()
        {
        }

        /// <summary>
        /// 存储提供者名称
        /// </summary>
        public string StorageProviderName { get; set; }

        /// <summary>
        /// 所属活动ID
        /// </summary>
        public int EventID
        {
            // EventID has no storage of its own. Reading or writing it goes straight to
            // AssociateID, so the two always hold the same value.
            get { return AssociateID; }
            set { AssociateID = value; }
        }

        public string Author { get; set; }
        public string Description { get; set; }
        public string UserHostAddress { get; set; }
        public AuditingStatuses AuditingStatus { get; set; }
        public bool IsDeletedInDataBase { get; set; }
    }
}

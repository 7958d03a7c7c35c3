/*
 * Abstract data access for forum attachments, created from the provider entry named
 * ForumAttachmentDataProvider in PRIBENIXConfig and cached in a static field. Concrete providers
 * implement the download counter, temporary-attachment, purchase and download-record queries, and
 * can use PopulateForumAttachmentFromIDataReader to turn a row into a ForumAttachment.
 */
using System;
using System.Collections.Generic;
using System.Data;
using DalroNia.Application;
using DalroNia.Common;
using DalroNia.Configuration;

namespace DalroNia.Forum
{
    /// <summary>
    /// 论坛附件的数据提供者
    /// </summary>
    public abstract class ForumAttachmentDataProvider : AttachmentDataProvider
    {
        public static readonly string ForumAttachmentDataProviderName = "ForumAttachmentDataProvider";
        private static volatile ForumAttachmentDataProvider defaultInstance = null;

        public static ForumAttachmentDataProvider Instance()
        {
            // The instance is built only while the field is null; if the configured type is not a
            // ForumAttachmentDataProvider, as yields null, null is returned and the next call
            // tries again.
            if (defaultInstance == null)
                defaultInstance = DataProviders.CreateInstance(PRIBENIXConfig.Instance().Providers[ForumAttachmentDataProviderName]) as ForumAttachmentDataProvider;
            return defaultInstance;
        }

        /// <summary>
        /// 保存附件下载数的队列（附件ID -> 增加的下载数）
        /// </summary>
        public abstract void SaveAttachmentCounterQueue(Dictionary<int, int> downloadCounts);

        /// <summary>
        /// 用户（在某版块中，ownerID 为null时不限）的临时附件ID
        /// </summary>
        public abstract List<int> GetTemporaryAttachmentIDsOfOwner(int userID, int? ownerID);

        /// <summary>
        /// Points an attachment at another associate; ForumAttachmentManager uses it to hand a
        /// temporary attachment over to its new post.
        /// </summary>
        public abstract void UpdateAssociateIDOfAttachment(int attachmentID, int associateID);

        /// <summary>
        /// 用户是否已购买附件
        /// </summary>
        public abstract bool IsPayOut(int attachmentID, int userID);

        /// <summary>
        /// 某地址最近若干秒内下载某附件的次数
        /// </summary>
        public abstract int GetDownloadCountOfIP(int attachmentID, string userHostAddress, int seconds);

        /// <summary>
        /// 记录一次附件下载
        /// </summary>
        public abstract void CreateDownloadRecord(int attachmentID, int userID, string userHostAddress);

        /// <summary>
        /// Maps forum columns onto the generic fields: PostID becomes AssociateID and SectionID
        /// becomes OwnerID. Every listed column must be present in the reader, and the Convert
        /// calls throw on values they cannot convert.
        /// </summary>
        protected static ForumAttachment PopulateForumAttachmentFromIDataReader(IDataReader dr)
        {
            ForumAttachment attachment = new ForumAttachment();
            attachment.AttachmentID = Convert.ToInt32(dr["AttachmentID"]);
            attachment.AssociateID = Convert.ToInt32(dr["PostID"]);
            attachment.OwnerID = Convert.ToInt32(dr["SectionID"]);
            attachment.UserID = Convert.ToInt32(dr["UserID"]);
            attachment.FileName = Convert.ToString(dr["FileName"]);
            attachment.FriendlyFileName = Convert.ToString(dr["FriendlyFileName"]);
            attachment.ContentType = Convert.ToString(dr["ContentType"]);
            attachment.ContentSize = Convert.ToInt64(dr["ContentSize"]);
            attachment.Height = Convert.ToInt32(dr["Height"]);
            attachment.Width = Convert.ToInt32(dr["Width"]);
            attachment.IsRemote = Convert.ToBoolean(dr["IsRemote"]);
            attachment.IsHidden = Convert.ToBoolean(dr["IsHidden"]);
            attachment.Price = Convert.ToInt32(dr["Price"]);
            attachment.DownloadCount = Convert.ToInt32(dr["DownloadCount"]);
            attachment.DateCreated = Convert.ToDateTime(dr["DateCreated"]);
            return attachment;
        }
    }
}

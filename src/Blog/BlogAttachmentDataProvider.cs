/*
 * Blog-specific attachment provider. Instance() reads the provider entry named
 * "BlogAttachmentDataProvider" from PRIBENIXConfig, creates it through DataProviders and keeps it
 * in a static field. It adds queries for the IDs of an owner's attachments and temporary
 * attachments, and an update of an attachment's associate ID. Its mapper builds a BlogAttachment
 * from a row whose columns are all required.
 */
using System;
using System.Collections.Generic;
using System.Data;
using DalroNia.Application;
using DalroNia.Common;
using DalroNia.Configuration;

namespace DalroNia.Blog
{
    /// <summary>
    /// 日志附件的数据提供者
    /// </summary>
    public abstract class BlogAttachmentDataProvider : AttachmentDataProvider
    {
        public static readonly string BlogAttachmentDataProviderName = "BlogAttachmentDataProvider";
        private static volatile BlogAttachmentDataProvider defaultInstance = null;

        public static BlogAttachmentDataProvider Instance()
        {
            // If the configured type is not a BlogAttachmentDataProvider, the `as` cast yields
            // null, nothing is stored, and the next call tries to create it again.
            if (defaultInstance == null)
                defaultInstance = DataProviders.CreateInstance(PRIBENIXConfig.Instance().Providers[BlogAttachmentDataProviderName]) as BlogAttachmentDataProvider;
            return defaultInstance;
        }

        /// <summary>
        /// 用户的附件ID（ownerID 为上传者）
        /// </summary>
        public abstract List<int> GetAttachmentIDsOfOwner(int ownerID);

        /// <summary>
        /// 用户的临时附件（尚无日志）ID
        /// </summary>
        public abstract List<int> GetTemporaryAttachmentIDsOfOwner(int ownerID);

        /// <summary>
        /// Called when a temporary attachment is moved under a post, after its file has been
        /// relocated.
        /// </summary>
        public abstract void UpdateAssociateIDOfAttachment(int attachmentID, int associateID);

        protected static BlogAttachment PopulateBlogAttachmentFromIDataReader(IDataReader dr)
        {
            // The attachment is built with the storage name from the manager singleton and the
            // stored file name, so it resolves files in the same storage the manager writes to.
            BlogAttachment attachment = new BlogAttachment(BlogAttachmentManager.Instance().StorageProviderName, Convert.ToString(dr["FileName"]));
            attachment.AttachmentID = Convert.ToInt32(dr["AttachmentID"]);
            // The ThreadID column feeds AssociateID, the post the attachment belongs to; it is 0
            // for attachments not yet tied to a post.
            attachment.AssociateID = Convert.ToInt32(dr["ThreadID"]);
            attachment.OwnerID = Convert.ToInt32(dr["OwnerID"]);
            attachment.UserID = Convert.ToInt32(dr["UserID"]);
            attachment.FriendlyFileName = Convert.ToString(dr["FriendlyFileName"]);
            attachment.ContentType = Convert.ToString(dr["ContentType"]);
            attachment.ContentSize = Convert.ToInt64(dr["ContentSize"]);
            attachment.Height = Convert.ToInt32(dr["Height"]);
            attachment.Width = Convert.ToInt32(dr["Width"]);
            attachment.IsRemote = Convert.ToBoolean(dr["IsRemote"]);
            attachment.DateCreated = Convert.ToDateTime(dr["DateCreated"]);
            return attachment;
        }
    }
}

/*
 * Abstract data access for news attachments, with a shared instance created lazily from the
 * provider entry registered under NewsAttachmentDataProviderName in the PRIBENIX configuration.
 * Concrete subclasses implement the create, delete, lookup and reassociation operations. They can
 * turn reader rows into Attachment objects through the shared populate helper.
 */
using System;
using System.Collections.Generic;
using System.Data;
using DalroNia.Application;
using DalroNia.Configuration;

namespace DalroNia.News
{
    /// <summary>
    /// 新闻附件的数据提供者：附件属于新闻（AssociateID），所有者为栏目（OwnerID）
    /// </summary>
    public abstract class NewsAttachmentDataProvider
    {
        public static readonly string NewsAttachmentDataProviderName = "NewsAttachmentDataProvider";
        /// <summary>
        /// Cached result of Instance; volatile so a value written by one thread is seen by the
        /// others.
        /// </summary>
        private static volatile NewsAttachmentDataProvider defaultInstance = null;

        public static NewsAttachmentDataProvider Instance()
        {
            // Created on first use only; the as cast makes Instance return null when the
            // configured type does not derive from this class, and a null result is tried again on
            // the next call.
            if (defaultInstance == null)
                defaultInstance = DataProviders.CreateInstance(PRIBENIXConfig.Instance().Providers[NewsAttachmentDataProviderName]) as NewsAttachmentDataProvider;
            return defaultInstance;
        }

        public abstract void CreateAttachment(Attachment attachment);

        public abstract void DeleteAttachment(int attachmentID);

        public abstract void DeleteAttachmentsByAssociateID(int associateID);

        /// <summary>
        /// 删除栏目的全部附件，返回这些附件所属的新闻ID
        /// </summary>
        public abstract List<int> DeleteAttachmentsByOwnerID(int ownerID);

        public abstract Attachment GetAttachment(int attachmentID);

        /// <summary>
        /// 新闻的附件ID
        /// </summary>
        public abstract List<int> GetAttachmentsByAssociateID(int associateID);

        /// <summary>
        /// 用户（在某栏目中，ownerID 为null时不限）的临时附件ID
        /// </summary>
        public abstract List<int> GetTemporaryAttachmentIDsOfOwner(int userID, int? ownerID);

        public abstract void UpdateAssociateIDOfAttachment(int attachmentID, int associateID);

        /// <summary>
        /// Maps the storage columns ThreadID and SectionID onto AssociateID and OwnerID, so
        /// subclasses must select the columns under these names.
        /// </summary>
        protected static Attachment PopulateNewsAttachmentFromIDataReader(IDataReader dr)
        {
            Attachment attachment = new Attachment();
            // Convert.ToInt32 throws InvalidCastException on DBNull, so every numeric, boolean and
            // date column read here must be non-null; only the string columns turn DBNull into an
            // empty string.
            attachment.AttachmentID = Convert.ToInt32(dr["AttachmentID"]);
            attachment.AssociateID = Convert.ToInt32(dr["ThreadID"]);
            attachment.OwnerID = Convert.ToInt32(dr["SectionID"]);
            attachment.UserID = Convert.ToInt32(dr["UserID"]);
            attachment.FileName = Convert.ToString(dr["FileName"]);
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

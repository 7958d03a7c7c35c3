/*
 * Forum attachment service built on AttachmentManager: it supplies the forum data provider,
 * settings and cache prefix, names stored files, and handles temporary attachments. An attachment
 * uploaded before its post exists is stored with AssociateID 0; once the post exists,
 * ToggleTemporaryAttachments moves the user's temporary files in that section into the post's
 * directory, updates the database and clears the affected cache entries.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DalroNia.Application;
using DalroNia.Common;

namespace DalroNia.Forum
{
    /// <summary>
    /// 论坛附件管理：附件属于贴子（AssociateID），所有者为版块（OwnerID）；
    /// 临时附件（尚无贴子，AssociateID 为0）在贴子创建后归入贴子
    /// </summary>
    public class ForumAttachmentManager : AttachmentManager
    {
        /// <summary>
        /// Single shared instance created with the class; the private constructor keeps other code
        /// from making more.
        /// </summary>
        private static readonly ForumAttachmentManager _instance = new ForumAttachmentManager();

        private ForumAttachmentManager()
        {
        }

        public static ForumAttachmentManager Instance()
        {
            return _instance;
        }

        #region Override AttachmentManager

        public override AttachmentDataProvider DataProvider
        {
            get { return ForumAttachmentDataProvider.Instance(); }
        }

        public override AttachmentSettings Settings
        {
            get { return ForumConfiguration.Instance().AttachmentSettings; }
        }

        public override string CacheKeyPrefix
        {
            get { return "ForumAttachment"; }
        }

        #endregion

        /// <summary>
        /// 存储名称
        /// </summary>
        public string StorageProviderName
        {
            get { return "ForumAttachmentStorage"; }
        }

        /// <summary>
        /// 创建贴子的附件
        /// </summary>
        public void CreateAttachment(Attachment attachment, Stream contentStream)
        {
            // Gives an unnamed attachment a unique stored name: a GUID as 32 hex digits without
            // hyphens plus the extension of the display name, so report.pdf gets a name like
            // 3f2a...9c.pdf, and a display name with no extension gives a bare GUID.
            if (string.IsNullOrEmpty(attachment.FileName))
                attachment.FileName = Guid.NewGuid().ToString("N") + Path.GetExtension(attachment.FriendlyFileName);
            base.CreateAttachment(attachment, contentStream, false);
        }

        /// <summary>
        /// 创建临时附件（贴子尚未创建）
        /// </summary>
        public void CreateTemporaryAttachment(Attachment attachment, Stream contentStream)
        {
            // AssociateID 0 marks the attachment as temporary until a post takes it over.
            attachment.AssociateID = 0;
            CreateAttachment(attachment, contentStream);
        }

        /// <summary>
        /// 获取附件
        /// </summary>
        public ForumAttachment GetAttachment(int attachmentID, bool isRealTime)
        {
            // Drops the cached entry for this ID, keyed like ForumAttachment_Attachment:42, before
            // the lookup runs.
            if (isRealTime)
                CacheManager.Remove(string.Format("{0}_Attachment:{1}", CacheKeyPrefix, attachmentID));
            return GetAttachment(attachmentID) as ForumAttachment;
        }

        /// <summary>
        /// 获取贴子的附件
        /// </summary>
        public List<Attachment> GetAttachmentsByAssociateID(int associateID, bool isRealTime)
        {
            // Same for the cached list of one post, keyed like
            // ForumAttachment_AttachmentsOfAssociateID:7.
            if (isRealTime)
                CacheManager.Remove(string.Format("{0}_AttachmentsOfAssociateID:{1}", CacheKeyPrefix, associateID));
            return GetAttachmentsByAssociateID(associateID);
        }

        /// <summary>
        /// 获取用户的临时附件
        /// </summary>
        public IList<Attachment> GetTemporaryAttachmentsOfUser(int userID)
        {
            return GetTemporaryAttachments(userID, null);
        }

        private List<Attachment> GetTemporaryAttachments(int userID, int? ownerID)
        {
            List<Attachment> attachments = new List<Attachment>();
            foreach (int attachmentID in ForumAttachmentDataProvider.Instance().GetTemporaryAttachmentIDsOfOwner(userID, ownerID))
            {
                // Each attachment is read with its cache entry dropped first; IDs for which null
                // comes back are skipped.
                Attachment attachment = GetAttachment(attachmentID, true);
                if (attachment != null)
                    attachments.Add(attachment);
            }
            return attachments;
        }

        /// <summary>
        /// 把用户在版块中的临时附件归入贴子（文件移到贴子的目录）
        /// </summary>
        public void ToggleTemporaryAttachments(int postID, int userID, int sectionID)
        {
            foreach (Attachment attachment in GetTemporaryAttachments(userID, sectionID))
            {
                // The old path must be taken before AssociateID and Directory change, because
                // GetFullFilePath is called again after the change to get the target path.
                string fromPath = GetFullFilePath(attachment);
                attachment.AssociateID = postID;
                // Directory is cleared before EnsureAttachmentHasDirectory runs, so it is set
                // again for the attachment with its new AssociateID.
                attachment.Directory = null;
                EnsureAttachmentHasDirectory(attachment);
                // The file is copied to the new path, then the old file is deleted, then the
                // database row is pointed at the post; if a step throws, the later steps for this
                // and any remaining attachments do not run.
                using (Stream stream = new FileStream(fromPath, FileMode.Open, FileAccess.Read))
                {
                    FileStorageProvider.Instance().AddUpdateFile(GetFullFilePath(attachment), stream);
                }
                FileStorageProvider.Instance().Delete(fromPath);
                ForumAttachmentDataProvider.Instance().UpdateAssociateIDOfAttachment(attachment.AttachmentID, postID);
                CacheManager.Remove(string.Format("{0}_Attachment:{1}", CacheKeyPrefix, attachment.AttachmentID));
            }
            // The post's attachment list is cleared once after the loop, even when no temporary
            // attachments were found.
            CacheManager.Remove(string.Format("{0}_AttachmentsOfAssociateID:{1}", CacheKeyPrefix, postID));
        }

        /// <summary>
        /// 用户是否已购买出售的附件
        /// </summary>
        public bool IsPayOut(int attachmentID, int userID)
        {
            return ForumAttachmentDataProvider.Instance().IsPayOut(attachmentID, userID);
        }
    }
}

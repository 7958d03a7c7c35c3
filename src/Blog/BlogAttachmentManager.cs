/*
 * Singleton that adapts AttachmentManager to blog posts. It supplies the blog provider, the blog
 * attachment settings and the "BlogAttachment" cache prefix to the base class. It adds naming of
 * stored files, temporary uploads made before a post exists (AssociateID 0), listing by uploader,
 * moving temporary files under a post, and image variants made on demand.
 * ToggleTemporaryAttachments copies each selected file to the post's directory, deletes the old
 * file, updates the database and removes the cache entries. The cache keys
 * "BlogAttachment_Attachment:{id}" and "BlogAttachment_AttachmentsOfAssociateID:{threadID}" are
 * built here by hand, so they must stay in step with the keys the base class caches under.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DalroNia.Application;
using DalroNia.Common;

namespace DalroNia.Blog
{
    /// <summary>
    /// 日志附件管理：附件属于日志（AssociateID），所有者为上传的用户（OwnerID）；
    /// 临时附件（尚无日志，AssociateID 为0）在日志创建后归入日志
    /// </summary>
    public class BlogAttachmentManager : AttachmentManager
    {
        /// <summary>
        /// Built eagerly when the type initializes; the private constructor leaves Instance() as
        /// the only way to reach it.
        /// </summary>
        private static readonly BlogAttachmentManager _instance = new BlogAttachmentManager();

        private BlogAttachmentManager()
        {
        }

        public static BlogAttachmentManager Instance()
        {
            return _instance;
        }

        #region Override AttachmentManager

        public override AttachmentDataProvider DataProvider
        {
            // Resolved on each access, so the base class always works against the provider's
            // static instance.
            get { return BlogAttachmentDataProvider.Instance(); }
        }

        /// <summary>
        /// 附件设置（PRIBENIX.config 的 Weblog/AttachmentSettings）
        /// </summary>
        public override AttachmentSettings Settings
        {
            get { return BlogSectionConfiguration.Instance().BlogAttachmentSettings; }
        }

        public override string CacheKeyPrefix
        {
            get { return "BlogAttachment"; }
        }

        #endregion

        /// <summary>
        /// 存储名称
        /// </summary>
        public string StorageProviderName
        {
            // The storage name that BlogAttachmentDataProvider's mapper also passes to each
            // BlogAttachment it builds.
            get { return "BlogAttachmentStorage"; }
        }

        /// <summary>
        /// 创建日志的附件
        /// </summary>
        public void CreateAttachment(Attachment attachment, Stream contentStream)
        {
            // Only an empty name is replaced: 32 hex digits from the Guid plus the friendly name's
            // extension, with its dot and case kept. For example, "Photo.JPG" becomes "<32
            // hex>.JPG", and a friendly name without an extension gives a bare hex name.
            if (string.IsNullOrEmpty(attachment.FileName))
                attachment.FileName = Guid.NewGuid().ToString("N") + Path.GetExtension(attachment.FriendlyFileName);
            base.CreateAttachment(attachment, contentStream, false);
        }

        /// <summary>
        /// 创建临时附件（日志尚未创建）
        /// </summary>
        public void CreateTemporaryAttachment(Attachment attachment, Stream contentStream)
        {
            // AssociateID 0 marks the upload as belonging to no post, which is the state
            // ToggleTemporaryAttachments later looks for.
            attachment.AssociateID = 0;
            CreateAttachment(attachment, contentStream);
        }

        /// <summary>
        /// 获取附件
        /// </summary>
        public Attachment GetAttachment(int attachmentID, bool isRealTime)
        {
            // Removing the cached entry first makes the base GetAttachment reload from the
            // provider.
            if (isRealTime)
                CacheManager.Remove(string.Format("{0}_Attachment:{1}", CacheKeyPrefix, attachmentID));
            return GetAttachment(attachmentID);
        }

        /// <summary>
        /// 获取用户上传的全部附件
        /// </summary>
        public List<Attachment> GetAttachmentsByOwnerID(int ownerID)
        {
            List<Attachment> attachments = new List<Attachment>();
            // Each ID is loaded with isRealTime true, so listing n attachments evicts and reloads
            // n cache entries.
            foreach (int attachmentID in BlogAttachmentDataProvider.Instance().GetAttachmentIDsOfOwner(ownerID))
            {
                Attachment attachment = GetAttachment(attachmentID, true);
                // IDs whose attachment no longer loads are left out rather than returned as null.
                if (attachment != null)
                    attachments.Add(attachment);
            }
            return attachments;
        }

        /// <summary>
        /// 把用户的临时附件（attachmentIDs 为null时全部）归入日志（文件移到日志的目录）
        /// </summary>
        public void ToggleTemporaryAttachments(int threadID, int userID, IList<int> attachmentIDs)
        {
            // A null attachmentIDs moves every temporary attachment of the user, and an empty list
            // moves none.
            foreach (int attachmentID in BlogAttachmentDataProvider.Instance().GetTemporaryAttachmentIDsOfOwner(userID))
            {
                Attachment attachment = GetAttachment(attachmentID, true);
                if (attachment == null || (attachmentIDs != null && !attachmentIDs.Contains(attachmentID)))
                    continue;
                // The old path is read before AssociateID and Directory change, because afterwards
                // GetFullFilePath points at the new location.
                string fromPath = GetFullFilePath(attachment);
                attachment.AssociateID = threadID;
                // Clearing Directory lets EnsureAttachmentHasDirectory assign one for the post
                // instead of keeping the temporary one.
                attachment.Directory = null;
                EnsureAttachmentHasDirectory(attachment);
                // The move is a copy then a delete. The source stream is closed before the delete,
                // and if the copy throws, the original file and the database row are left as they
                // were.
                using (Stream stream = new FileStream(fromPath, FileMode.Open, FileAccess.Read))
                {
                    FileStorageProvider.Instance().AddUpdateFile(GetFullFilePath(attachment), stream);
                }
                FileStorageProvider.Instance().Delete(fromPath);
                // The database learns the new post only after the file sits in its new place.
                BlogAttachmentDataProvider.Instance().UpdateAssociateIDOfAttachment(attachmentID, threadID);
                CacheManager.Remove(string.Format("{0}_Attachment:{1}", CacheKeyPrefix, attachmentID));
            }
            // Removed once after the loop, even when nothing was moved, so the post's attachment
            // list is rebuilt on its next read.
            CacheManager.Remove(string.Format("{0}_AttachmentsOfAssociateID:{1}", CacheKeyPrefix, threadID));
        }

        /// <summary>
        /// 获取图片附件的某一尺寸（原图之外按需生成并保存在附件目录中）
        /// </summary>
        public IFile GetResizedPhoto(Attachment attachment, BlogPhotoTypes photoType)
        {
            // Originals and non-image files are returned as stored, with no variant made.
            if (photoType == BlogPhotoTypes.Original || !attachment.IsImage)
                return attachment.File;

            // Thumbnails get a 160 by 160 setting; every other non-original type gets 500 by 500.
            ImageSettings imageSettings = photoType == BlogPhotoTypes.Thumbnail ? new ImageSettings(160, 160, true) : new ImageSettings(500, 500, true);
            // The variant name appends the size and extension to the full stored name, so a
            // thumbnail of X is X-160x160.<extension from Globals.GetExtension>, stored in the
            // attachment's own directory.
            string filename = string.Format("{0}-{1}x{2}.{3}", attachment.FileName, imageSettings.Width, imageSettings.Height, Globals.GetExtension(attachment.FileName));
            IFile file = FileStorageProvider.Instance().GetFile(attachment.Directory, filename);
            // A variant is generated only when absent, so later calls reuse the stored file.
            if (file == null)
            {
                using (Stream sourceStream = attachment.OpenReadStream())
                {
                    // With no readable source there is nothing to resize, and the caller gets
                    // null.
                    if (sourceStream == null)
                        return null;
                    string fileNameExtension = null;
                    Stream resizedStream = ImageUtils.HandleImage(sourceStream, imageSettings, out fileNameExtension);
                    // A null result from HandleImage leaves file null, so the caller gets null and
                    // a later call will try the resize again.
                    if (resizedStream != null)
                    {
                        file = FileStorageProvider.Instance().AddUpdateFile(attachment.Directory, filename, resizedStream);
                        resizedStream.Dispose();
                    }
                }
            }
            return file;
        }
    }
}

/*
 * Base class for per-application attachment handling that keeps attachment records in a data
 * provider, files in FileStorageProvider and lookups in a cache. Subclasses supply Settings and
 * CacheKeyPrefix, and usually DataProvider and ApplicationID. The prefix keeps their cache keys
 * apart, since the static CacheManager is shared by all subclasses. Files live under a directory
 * derived from the attachment's AssociateID, so one associate's attachments share a folder and can
 * be removed together. Create and delete also remove the per-associate list key so the next read
 * reloads it.
 */
using System.Drawing;
using System.IO;
using System.Collections.Generic;
using DalroNia.Utils;
using DalroNia.Common;
using DalroNia.Caching;
using DalroNia.Configuration;

namespace DalroNia.Application
{
    public abstract class AttachmentManager
    {
        protected static readonly PRIBENIXCacheManager CacheManager = PRIBENIXCacheManagerFactory.GetCacheManager(DalroNia.Configuration.CacheManagerNames.Instance().ApplicationService());

        /// <summary>
        /// Returns null in the base class, so a subclass must override it before any method that
        /// reads or writes records is used.
        /// </summary>
        public virtual AttachmentDataProvider DataProvider { get { return null; } }

        public abstract AttachmentSettings Settings { get; }

        public abstract string CacheKeyPrefix { get; }

        /// <summary>
        /// 附件所属的应用（临时附件按应用保存）
        /// </summary>
        public virtual int ApplicationID { get { return 0; } }

        /// <summary>
        /// 存储提供者名称
        /// </summary>
        public virtual string StorageProviderName { get { return CacheKeyPrefix; } }

        /// <summary>
        /// 创建临时附件：内容发布前上传的附件，发布后由各应用转为内容的附件
        /// </summary>
        public virtual void CreateTemporaryAttachment(Attachment attachment, Stream contentStream)
        {
            // Copies the upload's metadata into a temporary record owned by this manager's
            // ApplicationID. FileName falls back to FriendlyFileName only when it is null, not
            // when it is empty.
            TemporaryAttachment temporaryAttachment = new TemporaryAttachment();
            temporaryAttachment.ApplicationID = ApplicationID;
            temporaryAttachment.UserID = attachment.UserID;
            temporaryAttachment.FileName = attachment.FileName ?? attachment.FriendlyFileName;
            temporaryAttachment.FriendlyFileName = attachment.FriendlyFileName;
            temporaryAttachment.ContentType = attachment.ContentType;
            temporaryAttachment.ContentSize = attachment.ContentSize;
            TemporaryAttachments.CreateTemporaryAttachment(temporaryAttachment, contentStream);
        }

        public virtual void CreateAttachment(Attachment attachment, Stream contentStream, bool enableWatermark)
        {
            // Without content, nothing is recorded or stored.
            if (contentStream == null) return;

            // Only local uploads are measured. A remote attachment keeps whatever Width and Height
            // it already had, and those values then decide the watermark size check below.
            if(!attachment.IsRemote)
                CheckAndProcessImage(attachment, contentStream);

            SiteSettings siteSettings = SiteSettingsManager.GetSiteSettings();

            Stream waterMarkedImage = null; //要把加上水印的图片记录为实际存储的图片，加上水印是可以与配置有关。 
            // Watermarking requires an image, a site watermark type other than None, and the
            // caller's enableWatermark flag.
            if (attachment.IsImage && siteSettings.WatermarkType != WatermarkTypes.None && enableWatermark)
            {
                // Both sizes must be strictly larger than the minimums. With a minimum width of
                // 300, an image exactly 300 pixels wide is left unmarked.
                if (attachment.Width > siteSettings.WatermarkMinWidth
                        && attachment.Height > siteSettings.WatermarkMinHeight)
                {
                    if (siteSettings.WatermarkType == WatermarkTypes.Text)
                    {
                        Watermark.AddWatermarkText(contentStream,
                            siteSettings.WatermarkText,
                            siteSettings.WatermarkPosition,
                            siteSettings.WatermarkAlpha,
                            siteSettings.WatermarkQuality,
                            out waterMarkedImage);
                    }
                    else if (siteSettings.WatermarkType == WatermarkTypes.Image)
                    {
                        Watermark.AddWatermarkImage(contentStream,
                            siteSettings.WatermarkImagePhysicalPath,
                            siteSettings.WatermarkPosition,
                            siteSettings.WatermarkAlpha,
                            siteSettings.WatermarkQuality,
                            out waterMarkedImage);
                    }
                }
            }

            //得到文件的物理路径。 
            EnsureAttachmentHasDirectory(attachment);

            DataProvider.CreateAttachment(attachment);

            if (waterMarkedImage == null)
            {
                // Unmarked content goes straight to the main path. This method then closes and
                // disposes the caller's stream, so the caller must not use it afterwards.
                FileStorageProvider.Instance().AddUpdateFile(GetFullFilePath(attachment), contentStream);

                if (contentStream != null)
                {
                    contentStream.Close();
                    contentStream.Dispose();
                }
            }
            else
            {
                // When a watermark was applied, the marked copy takes the main path. The untouched
                // upload is kept beside it under original_ plus the file name.
                FileStorageProvider.Instance().AddUpdateFile(GetFullFilePath(attachment), waterMarkedImage);
                FileStorageProvider.Instance().AddUpdateFile(GetOriginalImageFullFilePath(attachment), contentStream);

                if (waterMarkedImage != null)
                {
                    waterMarkedImage.Close();
                    waterMarkedImage.Dispose();
                }

                if (contentStream != null)
                {
                    contentStream.Close();
                    contentStream.Dispose();
                }
            }

            // Drops the cached list for this associate so that the new attachment appears on the
            // next GetAttachmentsByAssociateID.
            CacheManager.Remove(string.Format("{0}_AttachmentsOfAssociateID:{1}", CacheKeyPrefix, attachment.AssociateID));
        }

        public virtual void DeleteAttachment(int attachmentID)
        {
            // Goes through the cache, so an attachment that is already cached is deleted without a
            // database read. An unknown ID is ignored.
            Attachment attachment = GetAttachment(attachmentID);
            if (attachment == null)
                return;
            // Removes the file first, then the record, then both the single-item and the
            // per-associate cache keys.
            FileStorageProvider.Instance().Delete(GetFullFilePath(attachment));
            DataProvider.DeleteAttachment(attachmentID);

            CacheManager.Remove(string.Format("{0}_Attachment:{1}", CacheKeyPrefix, attachment.AttachmentID));
            CacheManager.Remove(string.Format("{0}_AttachmentsOfAssociateID:{1}", CacheKeyPrefix, attachment.AssociateID));
        }

        /// <summary>
        /// Skips the lookup and relies on the given object for its ID, file name and associate ID,
        /// so it must not be null.
        /// </summary>
        public virtual void DeleteAttachment(Attachment attachment)
        {
            FileStorageProvider.Instance().Delete(GetFullFilePath(attachment));
            DataProvider.DeleteAttachment(attachment.AttachmentID);

            CacheManager.Remove(string.Format("{0}_Attachment:{1}", CacheKeyPrefix, attachment.AttachmentID));
            CacheManager.Remove(string.Format("{0}_AttachmentsOfAssociateID:{1}", CacheKeyPrefix, attachment.AssociateID));
        }

        public virtual void DeleteAttachmentsByAssociateID(int associateID)
        {
            // Deletes the associate's folder as a whole rather than file by file.
            FileStorageProvider.Instance().DeleteDirectory(MakeDirectory(associateID));
            DataProvider.DeleteAttachmentsByAssociateID(associateID);

            CacheManager.Remove(string.Format("{0}_AttachmentsOfAssociateID:{1}", CacheKeyPrefix, associateID));
        }

        public virtual void DeleteAttachmentsByOwnerID(int ownerID)
        {
            // The data provider deletes the owner's records and returns the associate IDs they
            // belonged to. Each of those folders and list keys is then removed.
            List<int> associateIDs = DataProvider.DeleteAttachmentsByOwnerID(ownerID);
            foreach (int associateID in associateIDs)
            {
                FileStorageProvider.Instance().DeleteDirectory(MakeDirectory(associateID));
                CacheManager.Remove(string.Format("{0}_AttachmentsOfAssociateID:{1}", CacheKeyPrefix, associateID));
            }
        }

        public virtual Attachment GetAttachment(int attachmentID)
        {
            string cacheKey = string.Format("{0}_Attachment:{1}", CacheKeyPrefix, attachmentID);
            Attachment attachment = CacheManager.Get(cacheKey) as Attachment;

            if (attachment == null)
            {
                attachment = DataProvider.GetAttachment(attachmentID);
                // When the record is missing, null reaches EnsureAttachmentHasDirectory, which
                // skips it, and is then passed to the cache.
                EnsureAttachmentHasDirectory(attachment);

                CacheManager.Add(cacheKey, attachment, PRIBENIXCacheManager.CachingExpirationType.SingleObject);
            }

            return attachment;
        }

        public virtual List<Attachment> GetAttachmentsByAssociateID(int associateID)
        {
            string cacheKey = string.Format("{0}_AttachmentsOfAssociateID:{1}", CacheKeyPrefix, associateID);
            List<Attachment> list = CacheManager.Get(cacheKey) as List<Attachment>;
            
            if (list == null)
            {
                list = DataProvider.GetAttachmentsByAssociateID(associateID);
                // Each loaded attachment gets its Directory filled in before the list is cached,
                // so cached items already carry it.
                foreach (Attachment attachment in list)
                {
                    EnsureAttachmentHasDirectory(attachment);
                }

                CacheManager.Add(cacheKey, list, PRIBENIXCacheManager.CachingExpirationType.UsingModuleBasedEntity);
            }

            return list;
        }

        protected string MakeDirectory(int associateID)
        {
            // An int has at most 11 characters including its sign, so padding always gives exactly
            // 12. For example, ID 12345 becomes 000000012345 and is split into 000, 000, 012 and
            // 345.
            string folder = associateID.ToString().PadLeft(12, '0');

            string subFolder = FileStorageProvider.Instance().MakeDirectory(
                folder.Substring(0, 3),
                folder.Substring(3, 3),
                folder.Substring(6, 3),
                folder.Substring(9, 3));

            // Combines the sub-path from the storage provider with the location from
            // Settings.CalculateFileSystemStorageLocation().
            return Path.Combine(Settings.CalculateFileSystemStorageLocation(), subFolder);
        }

        protected string GetFullFilePath(Attachment attachment)
        {
            return Path.Combine(MakeDirectory(attachment.AssociateID), attachment.FileName);
        }

        protected string GetOriginalImageFullFilePath(Attachment attachment)
        {
            // Holds the unmarked upload next to the watermarked file of the same name.
            return Path.Combine(MakeDirectory(attachment.AssociateID), "original_" + attachment.FileName);
        }

        public void EnsureAttachmentHasDirectory(Attachment attachment)
        {
            // Leaves a Directory that is already set untouched, and ignores null.
            if (attachment != null && string.IsNullOrEmpty(attachment.Directory))
                attachment.Directory = MakeDirectory(attachment.AssociateID);
        }

        /// <summary>
        /// Fills Width and Height for image uploads by reading the stream with ImageInfo. Any
        /// exception during reading or Check() is swallowed, so a bad image keeps its previous
        /// sizes instead of failing the upload. Non-images are not touched.
        /// </summary>
        public static void CheckAndProcessImage(AttachmentBase attachmentBase, Stream stream)
        {
            if (attachmentBase.IsImage)
            {
                ImageInfo imageInfo = null;
                try
                {
                    imageInfo = new ImageInfo(stream);
                    imageInfo.Check();
                    attachmentBase.Width = imageInfo.Width;
                    attachmentBase.Height = imageInfo.Height;
                }
                catch
                {
                }
            }
        }
    }
}

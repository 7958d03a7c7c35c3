/*
 * Manages event photo attachments through one shared instance whose settings store files under
 * ~/Uploads/Event/. CreateEventPhoto gives each photo a fresh unique file name and processes the
 * image. It then makes sure the directory exists, saves the database record, writes the file and
 * closes the caller's stream. ToggleTemporaryAttachments turns each of a user's temporary uploads
 * for this application into an event photo, then deletes the temporary upload.
 */
using System;
using System.IO;
using DalroNia.Application;
using DalroNia.Common;
using DalroNia.Configuration;

namespace DalroNia.Event
{
    /// <summary>
    /// 活动照片的附件管理（照片存放在 ~/Uploads/Event/ 下按活动ID分的目录中）
    /// </summary>
    public class EventAttachmentManager : AttachmentManager
    {
        private static readonly EventAttachmentManager _instance = new EventAttachmentManager();
        /// <summary>
        /// Shared by every call. Only the storage location is set here; the other attachment
        /// settings keep their defaults.
        /// </summary>
        private static readonly AttachmentSettings settings = new AttachmentSettings { FileSystemStorageLocation = "~/Uploads/Event/" };

        private EventAttachmentManager()
        {
        }

        /// <summary>
        /// 获取实例
        /// </summary>
        public static EventAttachmentManager Instance()
        {
            return _instance;
        }

        /// <summary>
        /// 附件设置（大小上限、允许的扩展名、存放目录）
        /// </summary>
        public override AttachmentSettings Settings
        {
            get { return settings; }
        }

        public override string CacheKeyPrefix
        {
            get { return "EventAttachment"; }
        }

        /// <summary>
        /// ToggleTemporaryAttachments uses this ID to pick out which of the user's temporary
        /// attachments belong to events.
        /// </summary>
        public override int ApplicationID
        {
            get { return ApplicationIDs.Instance().Event(); }
        }

        /// <summary>
        /// 保存活动照片：文件存入活动的目录，记录存入 pribenix_EventPhotos
        /// </summary>
        public void CreateEventPhoto(EventPhoto photo, Stream contentStream)
        {
            // A null stream ends the call before any name is assigned or any record is written.
            if (contentStream == null)
                return;
            // Guid format "N" gives 32 hex digits with no hyphens, and only the extension is kept
            // from the upload. For example, "party.jpg" becomes "<32 hex digits>.jpg". A null
            // FriendlyFileName gives a name with no extension.
            photo.FileName = Guid.NewGuid().ToString("N") + Path.GetExtension(photo.FriendlyFileName ?? string.Empty);
            CheckAndProcessImage(photo, contentStream);
            EnsureAttachmentHasDirectory(photo);
            // The record is saved before the file is written. If the file write throws, the record
            // already exists.
            EventDataProvider.Instance().CreateEventPhoto(photo);
            FileStorageProvider.Instance().AddUpdateFile(GetFullFilePath(photo), contentStream);
            // The stream belongs to the caller but is closed here, so the caller must not read it
            // afterwards.
            contentStream.Close();
        }

        /// <summary>
        /// 删除活动照片的文件
        /// </summary>
        public void DeleteEventPhotoFile(EventPhoto photo)
        {
            // A photo with no stored file name is skipped, because no path can be built for it.
            if (!string.IsNullOrEmpty(photo.FileName))
                FileStorageProvider.Instance().Delete(GetFullFilePath(photo));
        }

        /// <summary>
        /// 把用户上传的临时照片转为活动的照片（活动创建后）
        /// </summary>
        public void ToggleTemporaryAttachments(int eventID, int userID)
        {
            // If the user is not found, the loop still runs and the author is set to an empty
            // string.
            User user = Users.GetUser(userID, false);
            foreach (TemporaryAttachment temporaryAttachment in TemporaryAttachments.GetTemporaryAttachments(userID, ApplicationID))
            {
                EventPhoto photo = new EventPhoto(StorageProviderName, null);
                photo.EventID = eventID;
                photo.UserID = userID;
                photo.Author = user != null ? user.DisplayName : string.Empty;
                photo.FriendlyFileName = temporaryAttachment.FriendlyFileName;
                photo.ContentType = temporaryAttachment.ContentType;
                photo.ContentSize = temporaryAttachment.ContentSize;
                // If no stream can be opened, no photo is created. The temporary attachment is
                // still deleted on the next line.
                Stream stream = temporaryAttachment.OpenReadStream();
                if (stream != null)
                    EventPhotos.CreateEventPhoto(photo, stream);
                TemporaryAttachments.DeleteTemporaryAttachment(temporaryAttachment.AttachmentID);
            }
        }
    }
}

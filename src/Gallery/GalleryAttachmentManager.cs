/*
 * Manages the gallery's photo attachments on top of AttachmentManager. It supplies the gallery's
 * attachment settings and cache key prefix, and it stores uploaded images through the file storage
 * provider, watermarking them when the site settings ask for it. Deletion removes whole
 * directories built by MakeDirectory from an ID. Resized copies are made on demand:
 * GetResizedPhoto maps an image type to configured ImageSettings and looks for a stored file in
 * the photo's thread directory. Only if none exists does it resize the attachment and store the
 * result under the name GetResizedFilename builds.
 */
using System.Collections.Generic;
using System.IO;

using DalroNia.Application;
using DalroNia.Utils;
using DalroNia.Configuration;

using DalroNia.Common;

namespace DalroNia.Gallery
{
	/// <summary>
	/// 相册图片附件管理类
	/// </summary>
	public class GalleryAttachmentManager : AttachmentManager
	{
		/// <summary>
		/// Returns the shared instance and creates it on first use; the constructor is private, so
		/// this is the only way to get one.
		/// </summary>
		public static GalleryAttachmentManager Instance()
		{
			if (_instance == null)
				_instance = new GalleryAttachmentManager();

			return _instance;
		}

		private GalleryAttachmentManager()
		{
		}

		private static GalleryAttachmentManager _instance = null;

		#region Override AttachmentManager

		/// <summary>
		/// Gallery attachments take their settings from the gallery configuration.
		/// </summary>
		public override AttachmentSettings Settings
		{
			get 
			{
				return GalleryConfiguration.Instance().AttachmentSettings;  
			}
		}

		public override string CacheKeyPrefix
		{
			get 
			{
				return "GalleryAttachment";
			}
		}
        
        /// <summary>
        /// Writes the attachment's content to storage and takes ownership of contentStream: every
        /// path through this method closes and disposes it, so callers must not use it afterwards.
        /// </summary>
        public override void CreateAttachment(Attachment attachment, Stream contentStream, bool enableWatermark)
        {
            // Only local uploads that come with content are checked and processed before storing;
            // remote attachments skip this step.
            if(!attachment.IsRemote && contentStream != null)
                CheckAndProcessImage(attachment, contentStream);

            SiteSettings siteSettings = SiteSettingsManager.GetSiteSettings();

            Stream watermarkedStream = null;
            // A watermark is tried only when all three hold: the attachment is an image, the site
            // has a watermark type other than None, and the caller passes enableWatermark.
            if (attachment.IsImage && siteSettings.WatermarkType != WatermarkTypes.None && enableWatermark)
            {
                // Both limits are strict: with a minimum width of 300, an image exactly 300 pixels
                // wide gets no watermark.
                if (attachment.Width > siteSettings.WatermarkMinWidth && attachment.Height > siteSettings.WatermarkMinHeight)
                {
                    if (siteSettings.WatermarkType == WatermarkTypes.Text)
                    {
                        Watermark.AddWatermarkText(contentStream, siteSettings.WatermarkText, siteSettings.WatermarkPosition, siteSettings.WatermarkAlpha, siteSettings.WatermarkQuality, out watermarkedStream);
                    }
                    else if (siteSettings.WatermarkType == WatermarkTypes.Image)
                    {
                        Watermark.AddWatermarkImage(contentStream, siteSettings.WatermarkImagePhysicalPath, siteSettings.WatermarkPosition, siteSettings.WatermarkAlpha, siteSettings.WatermarkQuality, out watermarkedStream);
                    }
                }
            }

            // The target directory must exist before either AddUpdateFile call below.
            EnsureAttachmentHasDirectory(attachment);

            // No watermark was produced, whether skipped or not output by Watermark, so the
            // content is stored as is at the normal path.
            if (watermarkedStream == null)
            {
                FileStorageProvider.Instance().AddUpdateFile(this.GetFullFilePath(attachment), contentStream);

                if (contentStream != null)
                {
                    contentStream.Close();
                    contentStream.Dispose();
                }
            }
            else
            {
                // The watermarked copy becomes the file served at the normal path, and the
                // unmarked content is kept separately at the original-image path.
                FileStorageProvider.Instance().AddUpdateFile(this.GetFullFilePath(attachment), watermarkedStream);
                FileStorageProvider.Instance().AddUpdateFile(this.GetOriginalImageFullFilePath(attachment), contentStream);

                if (watermarkedStream != null)
                {
                    watermarkedStream.Close();
                    watermarkedStream.Dispose();
                }
                
                if (contentStream != null)
                {
                    contentStream.Close();
                    contentStream.Dispose();
                }
            }
        }

        public override void DeleteAttachment(int attachmentID)
        {
            FileStorageProvider.Instance().DeleteDirectory(MakeDirectory(attachmentID));
        }

        public override void DeleteAttachment(Attachment attachment)
        {
            FileStorageProvider.Instance().DeleteDirectory(MakeDirectory(attachment.AssociateID));
        }

        public override void DeleteAttachmentsByAssociateID(int associateID)
        {
            FileStorageProvider.Instance().DeleteDirectory(MakeDirectory(associateID));
        }

        public override void DeleteAttachmentsByOwnerID(int ownerID)
        {
            // Thread IDs are passed as associate IDs, so each of the owner's threads loses its
            // whole attachment directory.
            List<int> threadIDs = GalleryDataProvider.Instance().GetThreadIDs(ownerID);

            foreach (int id in threadIDs)
            {
                DeleteAttachmentsByAssociateID(id);
            }
        }

        #endregion

        /// <summary>
        /// Original returns the stored attachment file with no resizing. The other types listed in
        /// the switch pick their ImageSettings from the gallery configuration. Any other value
        /// leaves the settings null, and the overload then returns null.
        /// </summary>
        public IFile GetResizedPhoto(Photo photo, GalleryImageType imageType)
		{
			if (imageType == GalleryImageType.Original)
                return photo.Attachment.File;

			ImageSettings imageSettings = null;

            GalleryConfiguration config = GalleryConfiguration.Instance();

			switch(imageType)
			{
				case GalleryImageType.Icon:
					imageSettings = config.IconImageSettings;
					break;
				case GalleryImageType.Thumbnail:
					imageSettings = config.ThumbnailImageSettings;
					break;
                case GalleryImageType.SecondaryThumbnail:
                    imageSettings = config.SecondaryThumbnailImageSettings;
                    break;
                case GalleryImageType.Slideshow:
                    imageSettings = config.SlideshowImageSettings;
                    break;
                case GalleryImageType.Details:
                    imageSettings = config.DetailsImageSettings;
                    break;
                case GalleryImageType.Large:
                    imageSettings = config.LargeImageSettings;
                    break;
                case GalleryImageType.ChannelSlideshow:
                    imageSettings = config.ChannelSlideshowImageSettings;
                    break;
			}
			
			return GetResizedPhoto(photo, imageSettings);
		}

		/// <summary>
		/// Returns null when imageSettings is null, when the attachment cannot be opened, or when
		/// ImageUtils.HandleImage returns no stream. Otherwise it returns the stored or newly
		/// created file.
		/// </summary>
		public IFile GetResizedPhoto(Photo photo, ImageSettings imageSettings)
		{
            if (imageSettings == null)
                return null;

            string directory = MakeDirectory(photo.ThreadID);
            string filename = GetResizedFilename(photo.Attachment.FileName, imageSettings);
            // A file already stored under this name is reused, so resizing only happens the first
            // time a size is requested.
            IFile file = FileStorageProvider.Instance().GetFile(directory, filename);

            if (file == null)
            {
                Stream sourceStream = photo.Attachment.OpenReadStream();

                if (sourceStream != null)
                {
                    string fileNameExtension = null;
                    Stream resizedStream = ImageUtils.HandleImage(sourceStream, imageSettings, out fileNameExtension);
                    
					if (resizedStream != null)
                    {
                        file = FileStorageProvider.Instance().AddUpdateFile(directory, filename, resizedStream);
                        resizedStream.Close();
                        resizedStream.Dispose();
                    }

                    // The source stream is closed whether or not the resize produced anything.
                    sourceStream.Close();
                    sourceStream.Dispose();
                }
            }

            return file;
		}
        
        /// <summary>
        /// Width and height are part of the name, so each configured size gets its own file, and
        /// changing a size setting leads to a new file rather than the old one. For photo.jpg at
        /// 160 by 120 the name is photo.jpg-160x120. followed by what Globals.GetExtension returns.
        /// </summary>
        public string GetResizedFilename(string originalFilename, ImageSettings imageSettings)
        {
			string rv = string.Format("{0}-{1}x{2}.{3}", originalFilename, imageSettings.Width, imageSettings.Height, Globals.GetExtension(originalFilename));

			return rv;
        }
    }
}

/*
 * Serves one photo's image at a requested size over HTTP. The ThreadID and an optional ImageType
 * come from the query string, and the photo is loaded through Photos.GetPhoto.
 * GalleryAttachmentManager then supplies the resized file, whose bytes are copied to the response.
 * A bad ID, an unknown photo or a missing file each end the request with status 404.
 */
using System;
using System.IO;
using System.Web;

using DalroNia.Common;
using DalroNia.Gallery;
using DalroNia.Utils;

namespace DalroNia.Gallery.Handlers
{
    /// <summary>
    /// 输出某尺寸的照片图片(SiteUrls.PictureUrl: ?ThreadID=照片ID&amp;ImageType=GalleryImageType), 缩放后的图片由 GalleryAttachmentManager 缓存
    /// </summary>
    public class GalleryPictureHandler : IHttpHandler
    {
        #region IHttpHandler 成员

        /// <summary>
        /// Reusable because the handler keeps no per-request state in fields.
        /// </summary>
        public bool IsReusable
        {
            get { return true; }
        }

        public void ProcessRequest(HttpContext context)
        {
            int threadID;
            // Non-numeric, zero or negative IDs are rejected before any lookup.
            if (!int.TryParse(context.Request.QueryString["ThreadID"], out threadID) || threadID <= 0)
            {
                context.Response.StatusCode = 404;
                return;
            }

            Photo photo = Photos.GetPhoto(threadID);
            if (photo == null)
            {
                context.Response.StatusCode = 404;
                return;
            }

            // Details is the fallback size. Names match case-insensitively, and an unknown name
            // leaves Details in place instead of failing the request.
            GalleryImageType imageType = GalleryImageType.Details;
            if (!string.IsNullOrEmpty(context.Request.QueryString["ImageType"]))
            {
                try
                {
                    imageType = (GalleryImageType)Enum.Parse(typeof(GalleryImageType), context.Request.QueryString["ImageType"], true);
                }
                catch (ArgumentException) { }
            }

            IFile file = GalleryAttachmentManager.Instance().GetResizedPhoto(photo, imageType);
            // A missing resized file and a file that yields no stream both end in 404.
            Stream stream = file == null ? null : file.OpenReadStream();
            if (stream == null)
            {
                context.Response.StatusCode = 404;
                return;
            }

            // The original upload's content type is reused for the resized image, falling back to
            // image/jpeg when it is empty.
            context.Response.ContentType = string.IsNullOrEmpty(photo.Attachment.ContentType) ? "image/jpeg" : photo.Attachment.ContentType;
            // The using block disposes the file stream after copying, including when the copy
            // throws.
            using (stream)
            {
                stream.CopyTo(context.Response.OutputStream);
            }
        }

        #endregion
    }
}

/*
 * Sends a resized photo of a blog attachment. When anti-leech is enabled and the referrer is not
 * allowed, the request is redirected to a fixed image. Otherwise the attachment id and photo type
 * come from the query string and the resized file is fetched. The handler answers 304 when the
 * client's copy is current, or sets the headers and sends the file. A bad id, a missing
 * attachment, a missing file or a null stream each end in a 404.
 */
using System;
using System.Web;
using DalroNia.Common;
using DalroNia.Utils;
using DalroNia.Web;
using DalroNia.Common.Handlers;
using DalroNia.Configuration;
using DalroNia.Application;

namespace DalroNia.Blog.Handlers
{
    public class BlogPhotoHandler : DownloadFileHandlerBase
    {
        public override void ProcessRequest(HttpContext context)
        {

            if (PRIBENIXConfig.Instance().EnableAntiLeech && !Globals.IsAllowableReferrer(context.Request))
            {

                // Passing true to Redirect ends the response, so nothing after this runs for the
                // request.
                context.Response.Redirect(Globals.GetFullUrlInResourceSite("~/Themes/Shared/Styles/Images/anti-Leech.gif"), true);        

            }
            else
            {

                // Both the -1 default and the 0 left by a failed parse fail the check below.
                int attachmentID = -1;
                if (!string.IsNullOrEmpty((context.Request.QueryString)["AttachmentID"]))
                    int.TryParse(context.Request.QueryString["AttachmentID"], out attachmentID);
                if (attachmentID <= 0)
                {
                    WebUtils.Return404(context);
                    return;
                }

                Attachment attachment = BlogAttachmentManager.Instance().GetAttachment(attachmentID, true);
                if (attachment == null)
                {
                    WebUtils.Return404(context);
                    return;
                }

                // Medium is kept when PhotoType is absent or does not parse. Enum.Parse ignores
                // case here and also accepts numeric text, and its exception is swallowed.
                BlogPhotoTypes photoType = BlogPhotoTypes.Medium;
                if (!string.IsNullOrEmpty(context.Request.QueryString["PhotoType"]))
                {
                    try
                    {
                        photoType = (BlogPhotoTypes)Enum.Parse(typeof(BlogPhotoTypes), context.Request.QueryString["PhotoType"], true);
                    }
                    catch { }
                }
            
                
                IFile file = BlogAttachmentManager.Instance().GetResizedPhoto(attachment, photoType);
                if (file == null)
                {
                    WebUtils.Return404(context);
                    return;
                }

                // UTC is used for both the freshness check and the response details.
                DateTime lastModified = file.LastModified.ToUniversalTime();

                if (IsCacheOK(context, lastModified))
                {
                    WebUtils.Return304(context);
                    return;
                }

                SetResponsesDetails(context, attachment.ContentType, attachment.FriendlyFileName, lastModified);

                FileSystemFile fsFile = file as FileSystemFile;
                // A file-system file whose path does not start with a backslash, such as a drive
                // path, goes to TransmitFile. Paths such as UNC shares, and files of any other
                // kind, are copied through their stream instead.
                if (fsFile != null && !fsFile.FullLocalPath.StartsWith(@"\"))
                {
                    context.Response.TransmitFile(fsFile.FullLocalPath);
                }
                else
                {
                    // Content-Length is set by hand because the body is written in chunks below.
                    context.Response.AddHeader("Content-Length", file.ContentLength.ToString("0"));
                    using (System.IO.Stream stream = file.OpenReadStream())
                    {
                        if (stream == null)
                        {
                            WebUtils.Return404(context);
                            return;
                        }
                        // The buffer is the smaller of the file length and BufferLength, so a
                        // small file does not allocate the full buffer. A zero-length file gives a
                        // zero buffer, and Read returns 0 at once.
                        int bufferLength = (file.ContentLength <= BufferLength) ? file.ContentLength : BufferLength;
                        byte[] bytes = new byte[bufferLength];
                        int count;
                        while ((count = stream.Read(bytes, 0, bufferLength)) > 0)
                        {
                            // Copying stops as soon as the client disconnects.
                            if (!context.Response.IsClientConnected)
                            {
                                break;
                            }

                            context.Response.OutputStream.Write(bytes, 0, count);
                        }
                        stream.Close();
                        stream.Dispose();

                        context.Response.OutputStream.Flush();
                        context.Response.Flush();
                    }
                }

                // Varying the cache by both parameters keeps responses for different attachments
                // and sizes apart. Response.End then stops the request.
                context.Response.Cache.VaryByParams["AttachmentID"] = true;
                context.Response.Cache.VaryByParams["PhotoType"] = true;
                context.Response.End();
            }
        }
    }
}

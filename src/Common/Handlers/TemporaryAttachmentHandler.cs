/*
 * HTTP handler that streams a temporary attachment chosen by the AttachmentID GUID in the query
 * string, using the attachment's stored content type. A missing or empty GUID, or an unknown
 * attachment, gets a 404.
 */
using System;
using System.Web;
using System.IO;

using DalroNia.Application;
using DalroNia.Utils;
using DalroNia.Web;

namespace DalroNia.Common.Handlers
{
    public class TemporaryAttachmentHandler : IHttpHandler
    {
        #region IHttpHandler ≥…‘±

        public void ProcessRequest(HttpContext context)
        {
            Guid attachmentID = context.Request.QueryString.GetGuid("AttachmentID", Guid.Empty);

            if (attachmentID != Guid.Empty)
            {
                TemporaryAttachment attachment = TemporaryAttachments.GetTemporaryAttachment(attachmentID);
                if (attachment != null)
                {
                    context.Response.Clear();
                    context.Response.ContentType = attachment.ContentType;

                    using (Stream inputStream = attachment.OpenReadStream())
                    {
                        // A null stream leaves a cleared response with the content type set and no
                        // body, and no 404 is sent.
                        if (inputStream == null)
                            return;

                        // Copies the file in 256 KB (0x40000-byte) chunks so it is never held in
                        // memory whole. The loop ends when Read returns 0.
                        byte[] data = new byte[0x40000];
                        int length;
                        while ((length = inputStream.Read(data, 0, 0x40000)) > 0)
                            context.Response.OutputStream.Write(data, 0, length);

                        inputStream.Close();
                        inputStream.Dispose();

                        context.Response.OutputStream.Flush();
                    }
                    return;
                }
            }

            WebUtils.Return404(context);
        }

        /// <summary>
        /// True lets ASP.NET reuse one instance across requests; the handler keeps no per-request
        /// fields.
        /// </summary>
        public bool IsReusable
        {
            get { return true; }
        }

        #endregion
    }
}

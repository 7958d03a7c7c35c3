/*
 * Receives one uploaded blog attachment from a form post and stores it, either tied to an existing
 * thread or as a temporary attachment when no thread ID is given. The caller's identity comes from
 * an encrypted "currentUserID" form field. The request gets a 404 for an unknown user, for a
 * thread the user neither owns nor administers as content administrator, for an oversized file, or
 * for a disallowed extension. Success is answered with the body "{ok:true}".
 */
using System;
using System.Linq;
using System.Web;
using DalroNia.Common;
using DalroNia.Utils;

namespace DalroNia.Blog.Handlers
{
    internal class BlogAttachmentsUploadHandler : IHttpHandler
    {
        public bool IsReusable
        {
            get { return false; }
        }

        public void ProcessRequest(HttpContext context)
        {
            // Int32.Parse throws when the decrypted token is not a number. A zero or negative ID
            // falls through to the 404 below.
            int currentUserID = Int32.Parse(EncryptManager.DecryptTokenForInviteFriend(context.Request.Form["currentUserID"]));
            int associateID = Convert.ToInt32(context.Request["associateID"]);

            if (currentUserID < 1)
            {
                WebUtils.Return404(context);
                return;
            }

            User user = Users.GetUser(currentUserID, false);
            if (user == null)
            {
                WebUtils.Return404(context);
                return;
            }

            BlogThread thread = null;
            if (associateID > 0)
            {
                thread = BlogThreads.GetThread(associateID, null, false);
                if (thread == null || (thread.OwnerUserID != user.UserID && !user.IsContentAdministrator))
                {
                    WebUtils.Return404(context);
                    return;
                }
            }

            bool formatAvailable = true;
            var file = context.Request.Files["Filedata"];

            // MaxAttachmentSize is in kilobytes: a setting of 2048 allows up to 2,097,152 bytes.
            if (file.ContentLength > BlogSectionConfiguration.Instance().AttachmentSettings.MaxAttachmentSize * 1024d)
            {
                WebUtils.Return404(context);
                return;
            }

            // Quota is compared in whole kilobytes because of integer division, and content
            // administrators are not checked. The shortage message is sent with status 200.
            if (!user.IsContentAdministrator && file.ContentLength / 1024 > user.DatabaseQuota - user.DatabaseQuotaUsed)
            {
                context.Response.StatusCode = 200;
                context.Response.Write("{message:'空间容量不足'}");
                context.Response.End();
            }

            // With an empty file name the extension check is skipped and formatAvailable stays
            // true.
            if (!String.IsNullOrEmpty(file.FileName))
            {
                // Takes the text after the last dot. A name with no dot yields the whole name,
                // which must then match a list entry itself. The match ignores case.
                string extension = file.FileName.Substring(file.FileName.LastIndexOf(".") + 1);

                string validExtensions = BlogSectionConfiguration.Instance().AttachmentSettings.Extensions;
                // The configured list may be separated by ASCII commas or by full-width commas.
                string[] extensions = validExtensions.ToLower().Split(new char[] { ',', '，' }, StringSplitOptions.RemoveEmptyEntries);

                formatAvailable = extensions.Contains(extension.ToLower());
            }

            if (formatAvailable)
            {
                BlogAttachment attachment = new BlogAttachment(BlogAttachmentManager.Instance().StorageProviderName, null);
                attachment.OwnerID = user.UserID;
                attachment.UserID = user.UserID;
                attachment.ContentSize = file.ContentLength;
                attachment.ContentType = MimeTypeConfiguration.GetMimeType(file.FileName);
                attachment.DateCreated = DateTime.Now;
                attachment.FriendlyFileName = file.FileName;

                // Without a thread ID the file goes to CreateTemporaryAttachment instead of being
                // tied to a thread.
                if (associateID > 0)
                {
                    attachment.AssociateID = associateID;
                    BlogAttachmentManager.Instance().CreateAttachment(attachment, file.InputStream);
                }
                else
                {
                    BlogAttachmentManager.Instance().CreateTemporaryAttachment(attachment, file.InputStream);
                }
            }
            else
            {
                WebUtils.Return404(context);
                return;
            }

            context.Response.StatusCode = 200;
            context.Response.Write("{ok:true}");
            context.Response.End();
        }
    }
}

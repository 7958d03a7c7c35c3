/*
 * Accepts one uploaded forum attachment from the "Filedata" file field and stores it either
 * against an existing post or as a temporary attachment when no post ID is given. The request
 * passes a fixed chain of checks before anything is saved: user lookup, post ownership or
 * permission, the configured size limit, the user's remaining quota and the extension list. Most
 * failures answer through WebUtils.Return404, and success writes {ok:true}.
 */
using System;
using System.Linq;
using System.Web;
using DalroNia.Utils;
using DalroNia.Common;
using DalroNia.Configuration;

namespace DalroNia.Forum.Handlers
{
    /// <summary>
    /// AttachmentsUploadHandler 上传附件
    /// </summary>
    class ForumAttachmentsUploadHandler : IHttpHandler
    {
        /// <summary>
        /// Returns false, so ASP.NET does not reuse this handler instance for another request.
        /// </summary>
        public bool IsReusable
        {
            get { return false; }
        }
        public void ProcessRequest(HttpContext context)
        {
            // The user ID arrives encrypted in the currentUserID form field and is decrypted
            // before parsing. Only IDs of 1 or more pass the check below.
            int userID = int.Parse(EncryptManager.DecryptTokenForInviteFriend(context.Request.Form["currentUserID"]));
            // Convert.ToInt32 turns a missing value into 0, so an upload without associateID takes
            // the temporary-attachment path.
            int postID = Convert.ToInt32(context.Request["associateID"]);
            int ownerID = Convert.ToInt32(context.Request["ownerID"]);
            bool isHidden = false;
            bool.TryParse(context.Request["isHidden"],out isHidden);
            int price = 0;
            int.TryParse(context.Request["price"],out price);
            if (userID < 1)
            {
                WebUtils.Return404(context);
                return;
            }
            User user = Users.GetUser(userID,false);
            if (user == null)
            {
                WebUtils.Return404(context);
                return;
            }
            ForumPost post = null;
            if (postID > 0)
            {
                post = ForumPosts.GetPost(postID, false);
                if (post == null)
                {
                    WebUtils.Return404(context);
                    return;
                }
                // Anyone other than the post's author needs the edit-post permission in the post's
                // section to attach files to it.
                if (post.UserID != user.UserID && !ForumPermission.Validate(ForumSections.GetSection(post.SectionID, false), user, PermissionItemKeys.Instance().EditForumPost()))
                {
                    WebUtils.Return404(context);
                    return;
                }
            }
            bool isValidAttachment = true;
            // MaxAttachmentSize is in kilobytes, so a setting of 2048 allows files up to 2,097,152
            // bytes.
            HttpPostedFile file = context.Request.Files["Filedata"];
            //大小不能超过配置中的值，否则返回
            if (file.ContentLength > ForumConfiguration.Instance().AttachmentSettings.MaxAttachmentSize * 1024d)
            {
                WebUtils.Return404(context);
                return;
            }
            // Quota is compared in whole kilobytes using integer division, so a 1,500-byte file
            // counts as 1. Content administrators skip this check, and Response.End stops the
            // request before anything is saved.
            if (!user.IsContentAdministrator && context.Request.Files["Filedata"].ContentLength / 1024 > user.DatabaseQuota - user.DatabaseQuotaUsed)
            {
                context.Response.StatusCode = 200;
                context.Response.Write("{message:'空间容量不足'}");
                context.Response.End();
            }
            if (!string.IsNullOrEmpty(file.FileName))
            {
                // Takes the text after the last dot. A name with no dot yields the whole name,
                // because LastIndexOf returns -1.
                string type = file.FileName.Substring(file.FileName.LastIndexOf(".") + 1);
                string extensions = ForumConfiguration.Instance().AttachmentSettings.Extensions;
                // The allowed list is lowercased and split on both ASCII and full-width commas, so
                // "PDF" in settings matches "report.pdf".
                string[] extensionArray = extensions.ToLower().Split(new char[] { ',', '，' }, StringSplitOptions.RemoveEmptyEntries);
                isValidAttachment = extensionArray.Contains(type.ToLower());
                
            }
            if (isValidAttachment)
            {
                ForumAttachment attachment = new ForumAttachment(ForumAttachmentManager.Instance().StorageProviderName, null);
                attachment.UserID = user.UserID;
                attachment.ContentSize = file.ContentLength;
                attachment.ContentType = MimeTypeConfiguration.GetMimeType(file.FileName);
                attachment.DateCreated = DateTime.Now;
                attachment.FriendlyFileName = file.FileName;
                attachment.IsHidden = isHidden;
                attachment.Price = price;

                if (postID > 0)//直接上传附件
                {
                    // An existing post's attachment is owned by the post's section. Without a
                    // post, the caller-supplied ownerID is used and the file is stored as
                    // temporary.
                    attachment.OwnerID = post.SectionID;
                    attachment.AssociateID = postID;
                    ForumAttachmentManager.Instance().CreateAttachment(attachment, file.InputStream);
                }
                else
                {
                    attachment.OwnerID = ownerID;
                    ForumAttachmentManager.Instance().CreateTemporaryAttachment(attachment, file.InputStream);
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

/*
 * Receives one uploaded event photo as "Filedata", identifying the uploader from an encrypted
 * "currentUserID" form field. When associateID is positive, the event must exist and
 * EventPermission must allow photo upload. Then it checks file name, size limit, the user's
 * remaining quota and the allowed extensions. An accepted file becomes an EventPhoto, stored
 * against the event or as a temporary attachment when no event is given, and the reply is
 * "{ok:true}". Other rejections answer through Return404, and a quota shortfall answers with a
 * JSON message.
 */
using System;
using System.Linq;
using System.Web;
using DalroNia.Common;
using DalroNia.Configuration;
using DalroNia.Application;
using DalroNia.Utils;


namespace DalroNia.Event.Handlers
{
    /// <summary>
    /// Description of activity photographs Handlers
    /// </summary>
    public class UploadEventPhotosHandler : IHttpHandler
    {
        /// <summary>
        /// Indicates whether you can reuse the current handler
        /// </summary>
        public bool IsReusable
        {
            get
            {
                // Each request creates its own handler instance rather than sharing one.
                return false;
            }
        }

        public void ProcessRequest(HttpContext context)
        {
            //活动Id
            int associateID = Convert.ToInt32(context.Request["associateID"]);
            // The user id arrives as a token that is decrypted and then parsed, so a token that
            // doesn't decrypt to digits makes int.Parse throw.
            int currentUserID = int.Parse(EncryptManager.DecryptTokenForInviteFriend(context.Request.Form["currentUserID"]));
            User currentUser = Users.GetUser(currentUserID, false);
            if (currentUser == null)
            {
                context.Return404();
                return;
            }
            //如果活动Id大于0则进行权限验证
            if (associateID > 0)
            {
                // A zero or negative associateID skips this block entirely, so uploads without an
                // event need only a known user.
                EventThread thread = EventThreads.GetEvent(associateID, false);
                if (thread == null)
                {
                    context.Return404();
                    return;
                }
                if (!EventPermission.Validate(thread, currentUser, PermissionItemKeys.Instance().UploadEventPhoto()))
                {
                    context.Return404();
                    return;
                }
            }

            //取得HTTP POST子集里Name="Filedata"的文件
            HttpPostedFile file = context.Request.Files["Filedata"];
            //取得文件名
            string fileName = file.FileName;
            //取得文件大小
            int fileSize = file.ContentLength;
            //检查文件是否上传成功，否则返回
            bool isValidUpload = true;
            //文件名为空且文件大小小于设置的大小
            if (string.IsNullOrEmpty(fileName)
                || fileSize > (EventAttachmentManager.Instance().Settings.MaxAttachmentSize * 1024))
            {
                context.Return404();
                return;
            }

            // Size is converted to whole kilobytes by integer division (1500 bytes counts as 1),
            // and content administrators bypass the quota test.
            if (!currentUser.IsContentAdministrator && file.ContentLength / 1024 > (currentUser.DatabaseQuota - currentUser.DatabaseQuotaUsed))
            {
                context.Response.StatusCode = 200;
                context.Response.Write("{message:'空间容量不足'}");
                // Response.End stops the request here, so the quota message is the whole reply.
                context.Response.End();
            }

            if (isValidUpload)
            {
                // The extension is the text after the last dot, so "a.b.JPG" gives "JPG" and a
                // name with no dot gives an empty string.
                string extName = fileName.LastIndexOf(".") < 0 ? string.Empty : fileName.Substring(fileName.LastIndexOf(".") + 1);
                string allowExtnames = EventAttachmentManager.Instance().Settings.Extensions;
                // Allowed extensions may be separated by commas, semicolons, pipes or spaces, and
                // may carry a leading dot; e.g. setting "jpg;.png" accepts "photo.PNG" because
                // both sides are lowercased.
                if (extName.Length == 0 || !allowExtnames.ToLower().Split(new char[] { ',', ';', '|', ' ' }, StringSplitOptions.RemoveEmptyEntries).Any(e => e.Trim().TrimStart('.') == extName.ToLower()))
                {
                    isValidUpload = false;
                }
            }
            //上传文件


            if (isValidUpload)
            {
                EventPhoto attachment = new EventPhoto(EventAttachmentManager.Instance().StorageProviderName, null);
                attachment.UserID = currentUser.UserID;
                attachment.Author = currentUser.DisplayName;
                attachment.ContentSize = fileSize;
                attachment.ContentType = MimeTypeConfiguration.GetMimeType(fileName);
                attachment.FriendlyFileName = fileName;
                attachment.UserHostAddress = WebUtils.IPAddress;

                // With an event id the photo is stored against that event; otherwise it is kept as
                // a temporary attachment.
                if (associateID > 0)
                {
                    attachment.AssociateID = associateID;
                    EventPhotos.CreateEventPhoto(attachment, file.InputStream);
                }
                else
                    EventAttachmentManager.Instance().CreateTemporaryAttachment(attachment, file.InputStream);


            }
            else
            {
                context.Return404();
                return;
            }
            //返回一个JSON字符串
            context.Response.StatusCode = 200;
            context.Response.Write("{ok:true}");
            //返回给客户端表示效果完成
            context.Response.End();
        }
    }
}

/*
 * Sends the photo owner a notice when someone else comments on their photo. Init hooks
 * AfterPhotoCommentChange. The handler acts only on newly created comments from known,
 * non-anonymous users and reads the owner's notice settings for the new-photo-comment key. It then
 * fills the NewGalleryCommentNotification template with comment tokens and delivers it as a
 * private message, a queued email, or both, as those settings allow.
 */
using System.Xml;
using DalroNia.Common;
using System.Collections.Generic;
using DalroNia.Common.Mail;
using DalroNia.Configuration;
using DalroNia.Utils;
namespace DalroNia.Gallery.Modules
{
    public class DisposeNoticeForGallery: IPhotoModule
    {
        public void Init(PhotoEventManager pem, XmlNode node)
        {
            pem.AfterPhotoCommentChange += new PhotoPostEventHandler(pem_AfterPhotoCommentChange);
        }

        void pem_AfterPhotoCommentChange(PhotoComment photoComment, GlobalEventArgs e)
        {
            // Only creations trigger a notice; other states raised through the same event are
            // ignored.
            if (e.State == ObjectState.Create)
            {
                User user = Users.GetUser(photoComment.UserID);
                if (user == null || user.IsAnonymous)
                    return;
                Photo photo = Photos.GetPhoto(photoComment.ThreadID, true, false, true);
                User owner = Users.GetUser(photo.OwnerUserID);
                // Owners commenting on their own photos get no notice.
                if (photoComment.UserID == photo.OwnerUserID)
                    return;

                UserNoticeSettings signNotifyUserNoticeSettings = Notices.GetUserNoticeSettings(photo.OwnerUserID);
                string key = NoticeItemKeys.Instance().NewPhotoComment();
                // Nothing is built unless at least one delivery channel is enabled for this key,
                // and a missing template also ends the handler silently.
                if (signNotifyUserNoticeSettings.IsAllowedNoticeUseEmail(key) || signNotifyUserNoticeSettings.IsAllowedNoticeUsePrivateMessage(key))
                {
                    User receiver = Users.GetUser(photo.OwnerUserID);
                    EmailTemplate template = EmailTemplates.GetTemplate(EmailType.NewGalleryCommentNotification, receiver);
                    if (template == null)
                        return;
                    // The address is added and the tokens are processed before either channel is
                    // used, because the private message reuses the processed Subject and HtmlBody.
                    template.AddTo(receiver.PrivateEmail);

                    List<EmailTextToken> tokens = GetNewGalleryCommentEmailTextTokens(photoComment, photo, receiver);
                    template.ProcessTokens(tokens);
                    if (signNotifyUserNoticeSettings.IsAllowedNoticeUsePrivateMessage(key))
                    {
                        // The notice goes out as a locked system message addressed to the owner by
                        // display name and ID.
                        PrivateMessage mess = new PrivateMessage();
                        mess.MessageType = PrivateMessageType.System;
                        mess.IsLocked = true;
                        mess.SenderUserID = -101;
                        mess.Receiver = receiver.DisplayName;
                        mess.ReceiverUserID = receiver.UserID;
                        mess.Subject = template.Subject;
                        mess.Body = template.HtmlBody;
                        PrivateMessages.SendMessage(mess);

                    }

                    if (signNotifyUserNoticeSettings.IsAllowedNoticeUseEmail(key))
                        Emails.EnqueuEmail(EmailTemplates.ConvertEmailTemplateToMailMessage(template));
                }
            }
        }
        /// <summary>
        /// Builds the replacement tokens from the common email fields plus photo title, full photo
        /// URL, comment author, post date in the "f" full date/short time format, comment body and
        /// the receiver's notice settings URL. AuthorUrl, pointing at the commenter's channel home,
        /// is added only when the photo owner's account is not anonymous.
        /// </summary>
        private static List<EmailTextToken> GetNewGalleryCommentEmailTextTokens(PhotoComment photoComment, Photo photo, User toUser)
        {
            List<EmailTextToken> tokens = new List<EmailTextToken>();
            tokens.AddRange(EmailHelper.GetCommonFields());

            tokens.Add(new EmailTextToken("PhotoTitle", photo.Subject));
            tokens.Add(new EmailTextToken("ShowPhotoUrl", WebUtils.FullPath(SiteUrls.Instance().ShowPicture(Users.GetUser(photo.OwnerUserID).UserName, photo.ThreadID))));
            tokens.Add(new EmailTextToken("Author", photoComment.Author));
            if (!Users.GetUser(photo.OwnerUserID).IsAnonymous)
                tokens.Add(new EmailTextToken("AuthorUrl", WebUtils.FullPath(SiteUrls.Instance().UserChannelHome(photoComment.UserID, Web.UserDomainMenuType.Arcticle))));
            tokens.Add(new EmailTextToken("PostDate", photoComment.PostDate.ToString("f")));
            tokens.Add(new EmailTextToken("PostBody", photoComment.Body));
            tokens.Add(new EmailTextToken("NotifySettingUrl", WebUtils.FullPath(SiteUrls.Instance().UserNoticeSettings(toUser.UserName))));

            return tokens;
        }
    }
}

/*
 * Sends notices when a user is invited to join a club. Init hooks a handler onto the global event
 * manager's NewInvitation event. For club invitations in Normal state, the handler reads the
 * receiver's notice settings and, if email or private messages are allowed for the
 * invited-join-club key, fills one email template with invitation tokens. That single processed
 * template feeds both channels: its subject and HTML body become a locked system private message,
 * and the template itself is converted and queued as mail.
 */
using System.Collections.Generic;
using System.Web;
using System.Xml;

using DalroNia.Common;
using DalroNia.Common.Mail;

namespace DalroNia.Club.Modules
{
    public class DisposeNoticeForClubInvitation : IGlobalModule
    {
        /// <summary>
        /// The XML node is not read; the module only subscribes, so invitations raised before Init
        /// runs get no notice.
        /// </summary>
        public void Init(GlobalEventManager em, XmlNode node)
        {
            em.NewInvitation += new InvitationEventHandler(em_NewInvitation);
        }

        private void em_NewInvitation(Invitation invitation, GlobalEventArgs e)
        {

            // Invitations from other applications, or in any state other than Normal, are ignored.
            if (e.ApplicationID == ApplicationIDsExtensions.Club(DalroNia.Configuration.ApplicationIDs.Instance())
                && e.State == ObjectState.Normal)
            {
                var noticeKeyItem = NoticeItemKeysExtensions.InvitedJoinClub(DalroNia.Configuration.NoticeItemKeys.Instance());

                var settings = DalroNia.Common.Notices.GetUserNoticeSettings(invitation.ReceiverUserID);

                User receiver = null;

                // The receiver and template are loaded only when at least one channel is allowed,
                // so users with both channels off cost no user lookup.
                if (settings.IsAllowedNoticeUseEmail(noticeKeyItem)
                    || settings.IsAllowedNoticeUsePrivateMessage(noticeKeyItem))
                {
                    receiver = DalroNia.Common.Users.GetUser(invitation.ReceiverUserID);

                    var emailTemplate = EmailTemplates.GetTemplate(EmailType.NewJoinClubInvitationNotification, receiver);

                    // A missing template stops both channels, including the private message.
                    if (emailTemplate == null)
                        return;

                    emailTemplate.AddTo(receiver.PrivateEmail);

                    var emailTextTokens = GetNewJoinClubInvitationEmailTextTokens(invitation, receiver);

                    // Tokens are processed here, before the private message below reads Subject
                    // and HtmlBody.
                    emailTemplate.ProcessTokens(emailTextTokens);

                    if (settings.IsAllowedNoticeUsePrivateMessage(noticeKeyItem))
                    {
                        PrivateMessage message = new PrivateMessage();
                        message.MessageType = PrivateMessageType.System;
                        message.IsLocked = true;
                        message.SenderUserID = -101;
                        message.Receiver = receiver.DisplayName;
                        message.ReceiverUserID = receiver.UserID;
                        message.Subject = emailTemplate.Subject;
                        message.Body = emailTemplate.HtmlBody;
                        PrivateMessages.SendMessage(message);
                    }

                    if (settings.IsAllowedNoticeUseEmail(noticeKeyItem))
                        Emails.EnqueuEmail(EmailTemplates.ConvertEmailTemplateToMailMessage(emailTemplate));
                }
            }
        }

        /// <summary>
        /// Common fields come first, then invitation details and absolute links to the receiver's
        /// invitation inbox, notice settings and club home, each made full by WebUtils.FullPath.
        /// </summary>
        private static List<EmailTextToken> GetNewJoinClubInvitationEmailTextTokens(Invitation invitation, User receiver)
        {
            List<EmailTextToken> tokens = new List<EmailTextToken>();

            tokens.AddRange(EmailHelper.GetCommonFields());

            tokens.Add(new EmailTextToken("InvitationCreateDate", DalroNia.Common.Formatter.FormatFriendlyDate(invitation.DateCreated)));

            tokens.Add(new EmailTextToken("InvitationReceiver", invitation.Receiver));

            tokens.Add(new EmailTextToken("InvitationSender", invitation.Sender));

            tokens.Add(new EmailTextToken("InvitationBody", invitation.Body));

            tokens.Add(new EmailTextToken("InvitationInboxUrl", DalroNia.Utils.WebUtils.FullPath(DalroNia.Configuration.SiteUrls.Instance().InvitationInbox(receiver.UserName))));

            tokens.Add(new EmailTextToken("NotifySettingUrl", DalroNia.Utils.WebUtils.FullPath(DalroNia.Configuration.SiteUrls.Instance().UserNoticeSettings(receiver.UserName))));

            tokens.Add(new EmailTextToken("ClubName", invitation.RelativeItemName));

            tokens.Add(new EmailTextToken("ShowClubUrl", DalroNia.Utils.WebUtils.FullPath(DalroNia.Configuration.SiteUrls.Instance().ClubDomainHome(invitation.RelativeItemID))));

            return tokens;
        }
    }
}

/*
 * Notifies a thread owner when someone else comments on their mini-blog thread. Only comment
 * creation is handled. No notice is sent when the commenter is missing or anonymous, when the
 * commenter is the thread owner, or when the notice item or email template is missing. One
 * processed email template supplies the subject and HTML body for both the private message and the
 * queued email. The owner's notice settings decide which of the two, if either, is sent.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using DalroNia.Common;
using DalroNia.Configuration;
using DalroNia.Web;
using DalroNia.Common.Mail;
using DalroNia.Utils;

namespace DalroNia.MiniBlog.Modules
{
	/// <summary>
	/// 处理迷你博客产生的通知
	/// </summary>
	public class DisposeNoticeForMiniBlog : IMiniBlogModule
	{
		/// <summary>
		/// 该模块的初始化方法
		/// </summary>
		/// <param name="em"></param>
		/// <param name="node"></param>
		public void Init(MiniBlogEventManager em, XmlNode node)
		{
			em.AfterMiniBlogCommentChange += new MiniBlogCommentEventHandler(em_AfterMiniBlogCommentChange);
		}

		private void em_AfterMiniBlogCommentChange(MiniBlogComment comment, GlobalEventArgs e)
		{
			if (e.State == ObjectState.Create)
			{
				User currentUser = Users.GetUser(comment.UserID);

				MiniBlogThread thread = MiniBlogs.GetThread(comment.ThreadID);

				User ownerUser = Users.GetUser(thread.OwnerUserID);

				// A null or anonymous commenter gets no notice.
				if (currentUser == null || currentUser.IsAnonymous)
					return;

				// A comment from the owner on their own thread triggers nothing.
				if (comment.UserID == ownerUser.UserID)
					return;

				UserNoticeSettings u = null;
				string noticeType = NoticeItemKeys.Instance().NewMiniBlogComment();

				NoticeItem ni = Notices.GetNoticeItem(noticeType);

				if (ni == null)
					return;

				u = Notices.GetUserNoticeSettings(ownerUser.UserID);

				// The template is built only when at least one channel is allowed. Each channel is
				// then checked again on its own, so an owner who allows both receives both.
				if (u.IsAllowedNoticeUseEmail(noticeType) || u.IsAllowedNoticeUsePrivateMessage(noticeType))
				{

					EmailTemplate template = EmailTemplates.GetTemplate(EmailType.NewMiniBlogCommentNotification, ownerUser);

					if (template == null)
						return;

					template.AddTo(ownerUser.PrivateEmail);

					List<EmailTextToken> tokens = GetNewMiniBlogCommentEmailTextTokens(comment, thread, ownerUser);
					template.ProcessTokens(tokens);

					if (u.IsAllowedNoticeUsePrivateMessage(noticeType))
					{

						PrivateMessage pm = new PrivateMessage();

						pm.MessageType = PrivateMessageType.Notification;
						pm.IsLocked = true;
						pm.SenderUserID = -101;
						pm.Receiver = ownerUser.DisplayName;
						pm.ReceiverUserID = ownerUser.UserID;
						pm.Subject = template.Subject;
						pm.Body = template.HtmlBody;

						PrivateMessages.SendMessage(pm);
					}

					if (u.IsAllowedNoticeUseEmail(noticeType))
						Emails.EnqueuEmail(EmailTemplates.ConvertEmailTemplateToMailMessage(template));
				}

			}

		}


		/// <summary>
		/// Builds the template tokens: the common site fields, the thread body, the author's name
		/// and link, the current server time in "f" format, the comment body, and a link to the
		/// recipient's notice settings page.
		/// </summary>
		private static List<EmailTextToken> GetNewMiniBlogCommentEmailTextTokens(MiniBlogComment comment, MiniBlogThread thread, DalroNia.Common.User toUser)
		{
			List<EmailTextToken> tokens = new List<EmailTextToken>();

			tokens.AddRange(EmailHelper.GetCommonFields());
			tokens.Add(new EmailTextToken("MiniBlogThreadBody", thread.Body));

			tokens.Add(new EmailTextToken("Author", comment.Author));
			// A commenter with UserID 0 or below gets an empty AuthorUrl instead of a channel
			// link.
			if (comment.UserID > 0)
				tokens.Add(new EmailTextToken("AuthorUrl", WebUtils.FullPath(SiteUrls.Instance().UserChannelHome(comment.UserID, UserDomainMenuType.MiniBlog))));
			else
				tokens.Add(new EmailTextToken("AuthorUrl", string.Empty));

			tokens.Add(new EmailTextToken("PostDate", DateTime.Now.ToString("f")));

			tokens.Add(new EmailTextToken("PostBody", comment.Body));

			tokens.Add(new EmailTextToken("NotifySettingUrl", WebUtils.FullPath(SiteUrls.Instance().UserNoticeSettings(toUser.UserName))));

			return tokens;
		}

	}
}

/*
 * After a bookmark comment is created, notifies the other people who hold that bookmark. If only
 * one user holds it, the owner is the sole candidate; otherwise every user bookmark record
 * supplies one, and the commenter is always left out. For each recipient whose notice settings
 * allow email or private message for the new-comment notice key, it fills an email template with
 * tokens and sends it as a locked inbox notification, a queued email, or both.
 */
using System;
using System.Collections.Generic;
using DalroNia.Common;
using System.Xml;
using DalroNia.Common.Mail;

namespace DalroNia.Bookmark.Modules
{
    public class DisposeNoticeForBookmark : IBookmarkModule
    {
        public void Init(BookmarkEventManager em, XmlNode node)
        {
            em.AfterBookmarkCommentChange += new BookmarkCommentEventHandler(em_AfterBookmarkCommentChange);
        }

        void em_AfterBookmarkCommentChange(BookmarkComment bookmarkComment, GlobalEventArgs e)
        {
            if (e.State == ObjectState.Create)
            {
                User user = Users.GetUser(bookmarkComment.UserID);
                // Anonymous or unknown commenters trigger no notices.
                if (user == null || user.IsAnonymous) { return; }

                Bookmark bookmark = Bookmarks.GetBookmark(bookmarkComment.BookmarkID, false);
                List<int> userIDs = new List<int>();
                // With a single holder, a comment by the owner themselves notifies nobody.
                if (bookmark.UserCount == 1)
                {
                    if (bookmarkComment.UserID != bookmark.UserID) { userIDs.Add(bookmark.UserID); }
                }
                else
                {
                    UserBookmarkQuery query = new UserBookmarkQuery();
                    query.BookmarkID = bookmark.BookmarkID;
                    // Paging is off so the query returns all holders, not just the first page.
                    query.EnablePaging = false;
                    PagingDataSet<UserBookmark> pagingSetusers = Bookmarks.GetUserBookmarks(query);

                    foreach (UserBookmark users in pagingSetusers.Records)
                    {
                        if (users.UserID != bookmarkComment.UserID) { userIDs.Add(users.UserID); }
                    }
                }

                string noticeKey = Configuration.NoticeItemKeys.Instance().NewBookmarkComment();
                NoticeItem noticeItem = Notices.GetNoticeItem(noticeKey);
                // Without a configured notice item nobody is notified, even if recipients were
                // found.
                if (noticeItem == null) { return; }

                foreach (int id in userIDs)
                {
                    UserNoticeSettings userNotice = Notices.GetUserNoticeSettings(id);
                    // Users who allow neither channel are skipped before their user record or
                    // template is loaded.
                    if (userNotice.IsAllowedNoticeUseEmail(noticeKey) || userNotice.IsAllowedNoticeUsePrivateMessage(noticeKey))
                    {
                        User toUser = Users.GetUser(id);

                        EmailTemplate template = EmailTemplates.GetTemplate(EmailType.NewBookmarkCommentNotification, toUser);
                        // A missing template skips only this recipient; the loop goes on with the
                        // next.
                        if (template == null) { continue; }
                        template.AddTo(toUser.PrivateEmail);

                        List<EmailTextToken> tokens = GetNewBookmarkCommentEmailTextTokens(bookmarkComment, bookmark, toUser);

                        // Tokens are processed once, so the private message and the email share
                        // the same subject and body.
                        template.ProcessTokens(tokens);
                        if (userNotice.IsAllowedNoticeUsePrivateMessage(noticeKey))
                        {
                            PrivateMessage pm = new PrivateMessage();
                            pm.MessageType = PrivateMessageType.NotificationToInbox;
                            pm.IsLocked = true;
                            pm.SenderUserID = -101;
                            pm.Receiver = toUser.DisplayName;
                            pm.ReceiverUserID = toUser.UserID;
                            pm.Subject = template.Subject;
                            pm.Body = template.HtmlBody;
                            PrivateMessages.SendMessage(pm);
                        }

                        if (userNotice.IsAllowedNoticeUseEmail(noticeKey))
                        {
                            Emails.EnqueuEmail(EmailTemplates.ConvertEmailTemplateToMailMessage(template));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds the placeholder values for the new-comment template: common fields first, then
        /// the bookmark title and link, the comment author, the current time in the "f" full date
        /// and short time form, the comment text, and the recipient's notice settings link.
        /// AuthorUrl is added only for positive user IDs.
        /// </summary>
        static List<EmailTextToken> GetNewBookmarkCommentEmailTextTokens(BookmarkComment comment, Bookmark bookmark, User toUser)
        {
            List<EmailTextToken> tokens = new List<EmailTextToken>();

            tokens.AddRange(EmailHelper.GetCommonFields());

            tokens.Add(new EmailTextToken("BookmarkTitle", bookmark.Title));
            tokens.Add(new EmailTextToken("ShowBookmarkUrl", Utils.WebUtils.FullPath(Configuration.SiteUrls.Instance().ShowBookmark(bookmark.BookmarkID))));
            tokens.Add(new EmailTextToken("Author", comment.Author));
            if (comment.UserID > 0)
            {
                tokens.Add(new EmailTextToken("AuthorUrl", Utils.WebUtils.FullPath(Configuration.SiteUrls.Instance().UserChannelHome(comment.UserID, Web.UserDomainMenuType.Club))));
            }
            tokens.Add(new EmailTextToken("PostDate", DateTime.Now.ToString("f")));
            tokens.Add(new EmailTextToken("PostBody", comment.Comment));
            tokens.Add(new EmailTextToken("NotifySettingUrl", Utils.WebUtils.FullPath(Configuration.SiteUrls.Instance().UserNoticeSettings(toUser.UserName))));
            return tokens;
        }
    }

}

using System;
using System.Text;
using System.Web;
using DalroNia.Common;
using System.Xml.Linq;
using DalroNia.Blog;
using DalroNia.Utils;
using DalroNia.Web;
using DalroNia.Configuration;

namespace DalroNia.Blog.Modules
{
    /// <summary>
    /// Notifies users of new blog comments. HyperlinkTargetOfUserActivity is read once, when the
    /// type initializes, so later changes to that site setting do not reach it.
    /// </summary>
    public class DisposeNoticeForBlog : IBlogModule
    {
        /// <summary>
        /// 博客操作友情链接所使用的HTML标签
        /// </summary>
        private static readonly string HyperlinkTargetOfUserActivity = SiteSettingsManager.GetSiteSettings().OpenNewWindowInUserActivity ? "target=\"_blank\"" : String.Empty;

        public void Init(BlogEventManager bem, XElement node)
        {
            bem.AfterBlogCommentChange += new BlogPostEventHandler(bem_AfterBlogCommentChange);
        }

        private void bem_AfterBlogCommentChange(BlogComment blogComment, GlobalEventArgs e)
        {
            // Only newly created comments produce a notice.
            if (e.State == ObjectState.New)
            {
                BlogThread thread = BlogThreads.GetThread(blogComment.ThreadID, null, false);
                User receiver = null;

                // A reply notifies the author of the parent comment, and a top-level comment
                // notifies the thread owner. If the parent comment is gone, receiver stays null
                // and no notice is sent.
                if (blogComment.ParentID > 0)
                {
                    BlogComment child = BlogComments.GetComment(blogComment.ParentID, true, true);

                    if (child != null)
                        receiver = Users.GetUser(child.UserID, false);
                }
                else
                    receiver = Users.GetUser(thread.OwnerUserID, false);

                // Comments by the thread owner never notify anyone, including the owner's replies
                // to other people's comments.
                if (blogComment.UserID == thread.OwnerUserID)
                    return;

                string NoticeItemKey = NoticeItemKeys.Instance().NewBlogComment();
                NoticeItem noticeItem = NoticeSettingsManager.GetNoticeItem(NoticeItemKey);

                if (noticeItem == null)
                    return;

                NoticeRecord record = new NoticeRecord();
                record.ApplicationID = ApplicationIDs.Instance().Blog();
                record.NoticeItemID = noticeItem.ItemID;
                record.NoticeItemKey = noticeItem.ItemKey;
                record.LeadingActorUserID = blogComment.UserID;
                record.LeadingActor = blogComment.Author;
                // Commenters who gave a URL, or who have no Owner, are linked to TitleUrl. Other
                // commenters are linked to their blog channel home.
                if(!string.IsNullOrEmpty(blogComment.TitleUrl) || blogComment.Owner == null)
                    record.LeadingActorUrl = blogComment.TitleUrl;
                else 
                    record.LeadingActorUrl = SiteUrls.Instance().UserChannelHome(record.LeadingActorUserID, ApplicationIDs.Instance().Blog());
                if (receiver != null)
                    record.UserID = receiver.UserID;
                record.Receiver = PRIBENIXHtmlHelper.Instance().UserDisplayName(receiver);
                record.RelativeItemID = thread.ThreadID;
                record.RelativeItemName = thread.Subject;

                if (receiver == null)
                    return;

                // The subject text uses the receiver's language, not the commenter's.
                record.Subject = String.Format(ResourceManager.GetString("Title_Pattern_Notice_NewBlogComment", receiver.Language, ApplicationIDs.Instance().Blog())
                    , PRIBENIXHtmlHelper.Instance().UserDisplayNameLink(blogComment.UserID, blogComment.Author, true)
                    , GetBlogCommentSubjectWithHyperlink(thread, blogComment));

                record.RelativeItemUrl = SiteUrls.Instance().ShowBlogThread(thread.Owner.UserName, thread, blogComment.PostID);
                record.Body = blogComment.Body;

                NoticeProcessorFactory.Instance().ProcessNotice(record);
            }
        }

        /// <summary>
        /// When a comment is given, the link opens the thread page that holds it, found by the
        /// parent ID for replies. The subject is cut with TrimHtml to 50.
        /// </summary>
        private static string GetBlogCommentSubjectWithHyperlink(BlogThread blogThread, BlogComment child)
        {
            if (child != null)
                return String.Format("<a {0} href=\"{1}\">{2}</a>", HyperlinkTargetOfUserActivity, SiteUrls.Instance().ShowBlogThreadGotoPageIndex(blogThread.Owner.UserName, blogThread.ThreadID, (child.ParentID > 0 ? child.ParentID : child.PostID), child.PostID), HtmlUtils.TrimHtml(blogThread.Subject, 50));
            else
                return String.Format("<a {0} href=\"{1}\">{2}</a>", HyperlinkTargetOfUserActivity, SiteUrls.Instance().ShowBlogThread(blogThread.Owner.UserName, blogThread), HtmlUtils.TrimHtml(blogThread.Subject, 50));
        }
    }
}

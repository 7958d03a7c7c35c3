using System.Text;
using System.IO;
using System.Xml.Linq;
using DalroNia.Utils;
using DalroNia.Web;
using DalroNia.Common;
using DalroNia.Common.Modules;
using DalroNia.Configuration;
using DalroNia.Club;

namespace DalroNia.Forum.Modules
{
    /// <summary>
    /// Forum module that sends a notice to the author of the parent post when another user replies
    /// to it.
    /// </summary>
    public class DisposeNoticeForForum : IForumModule
    {
        #region IForumModule成员

        public void Init(ForumEventManager eventManager, XElement node)
        {
            eventManager.AfterForumPostChange+= new ForumPostEventHandler(eventManager_AfterForumPostChange);
        }

        /// <summary>
        /// Read once, when the type is initialised; a later change to the site setting is not seen
        /// by this value.
        /// </summary>
        static readonly string HyperlinkTargetOfUserStory = SiteSettingsManager.GetSiteSettings().OpenNewWindowInUserActivity ? "target=\"_blank\"" : string.Empty;

        private void eventManager_AfterForumPostChange(ForumPost forumPost, GlobalEventArgs e)
        {
            // Only newly created forum posts produce a notice.
            if (e.ApplicationID == ApplicationIDsExtensions.Forum(ApplicationIDs.Instance()) && e.State == ObjectState.Create)//创建
            {
                User user = Users.GetUser(forumPost.UserID,false);
                if (user == null) 
                    return;
                // ParentID 0 marks the opening post of a thread, which sends no notice.
                if (forumPost.ParentID == 0)//避免发布主题贴时产生消息
                    return;
                ForumThread thread = ForumThreads.GetThread(forumPost.ThreadID, false);
                ForumPost parent = ForumPosts.GetPost(forumPost.ParentID, false);
                // No notice when the thread or parent post is missing, or when users reply to
                // their own post.
                if (thread == null || parent == null || parent.UserID == forumPost.UserID)
                    return;
                
                User author = Users.GetUser(parent.UserID,false);
                if (author == null)
                    return;
                // If the NewForumPost notice item is not configured, no notice is sent.
                string noticeItemKey = NoticeItemKeysExtensions.NewForumPost(NoticeItemKeys.Instance());
                NoticeItem noticeItem = NoticeSettingsManager.GetNoticeItem(noticeItemKey);
                if (noticeItem == null)
                    return;
                NoticeRecord record = new NoticeRecord();
                record.ApplicationID = ApplicationIDsExtensions.Forum(ApplicationIDs.Instance());
                record.NoticeItemID = noticeItem.ItemID;
                record.NoticeItemKey = noticeItem.ItemKey;
                // The receiver is the parent post's author; the leading actor is the user who
                // replied.
                record.UserID = parent.UserID;
                record.Receiver = parent.Author;
                record.LeadingActorUserID = user.UserID;
                record.LeadingActor = user.DisplayName;
                record.LeadingActorUrl = SiteUrls.Instance().UserChannelHome(record.LeadingActorUserID, ApplicationIDsExtensions.Forum(ApplicationIDs.Instance()));
                
                record.RelativeItemID = thread.ThreadID;
                record.RelativeItemName = thread.Subject;
                // The pattern is read in the receiver's language; {0} is the replier's name link
                // and {1} the thread subject, linked when possible.
                record.Subject = string.Format(ResourceManager.GetString("Title_Pattern_Notice_NewForumPost", author.Language,e.ApplicationID),PRIBENIXHtmlHelper.Instance().UserDisplayNameLink(user,true),GetForumPostSubjectWithHyperlink(thread,forumPost));
                record.RelativeItemUrl = GetForumUrl(thread, forumPost);
                record.Body = forumPost.Body;
                NoticeProcessorFactory.Instance().ProcessNotice(record);
            }
        }

        /// <summary>
        /// Threads with GroupID 0 or less get the plain subject without a link.
        /// </summary>
        static string GetForumPostSubjectWithHyperlink(ForumThread forumThread, ForumPost child)
        {
            if (forumThread.GroupID <= 0)
                return forumThread.Subject;
            return string.Format("<a {0} href=\"{1}\">{2}</a>", HyperlinkTargetOfUserStory, GetForumUrl(forumThread, child), forumThread.Subject);
        }

        /// <summary>
        /// Returns an empty string when the group is missing, or when neither the channel nor the
        /// club case applies.
        /// </summary>
        static string GetForumUrl(ForumThread forumThread, ForumPost child)
        {
            string url = string.Empty;
            ForumSectionGroup group = ForumSectionGroups.GetGroup(forumThread.GroupID,false);
            if (group == null)
                return url;
            // Channel groups link to the thread, or to the given post inside it when child is set.
            if (group.PresentAreaID == PresentAreaIDs.Instance().Channel() && Applications.IsEnabled(ApplicationIDsExtensions.Forum(ApplicationIDs.Instance())))//频道
            {
                if (child != null)
                    url = SiteUrls.Instance().ShowForumThreadGotoLastPost(forumThread.ThreadID, child.PostID);
                else
                    url = SiteUrls.Instance().ShowForumThread(forumThread.ThreadID);
            }
            if (group.PresentAreaID == PresentAreaIDs.Instance().ClubDomain() && Applications.IsEnabled(DalroNia.Club.ApplicationIDsExtensions.Club(ApplicationIDs.Instance())))//社团
            {
                // Club groups use OwnerID as the club ID, and the URL carries the club's domain
                // name.
                DalroNia.Club.Club club = DalroNia.Club.Clubs.GetClub(group.OwnerID, false);
                if (child != null)
                    url = SiteUrls.Instance().ShowForumThreadGotoLastPostInClub(club.DomainName, forumThread.ThreadID, child.PostID);
                else
                    url = SiteUrls.Instance().ShowForumThreadInClub(club.DomainName, forumThread.ThreadID);
            }
            return url;
        }

        #endregion
    }
}

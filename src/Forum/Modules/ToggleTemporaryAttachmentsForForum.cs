/*
 * When a forum thread or post is newly created, passes its post ID, author and section to an
 * attachment service so that the temporary attachments uploaded for it are toggled. It uses a
 * remote client when distributed storage is enabled and the local ForumAttachmentManager
 * otherwise. Edits and deletions trigger nothing.
 */
namespace DalroNia.Forum.Modules
{
    using System.Web;
    using System.Web.Configuration;
    using System.Xml.Linq;
    using DalroNia.Common;
    using DalroNia.Common.Handlers;
    using DalroNia.Utils;
    using DalroNia.Web;
    using DalroNia.Configuration;
    using DalroNia.Forum.Advanced.WCF;

    public class ToggleTemporaryAttachmentsForForum : IForumModule
    {
        public void Init(ForumEventManager eventManager, XElement xElement)
        {
            eventManager.AfterForumThreadChange += new Forum.ForumThreadEventHandler(eventManager_AfterForumThreadChange);
            eventManager.AfterForumPostChange += new Forum.ForumPostEventHandler(eventManager_AfterForumPostChange);
        }

        void eventManager_AfterForumPostChange(ForumPost forumPost, GlobalEventArgs e)
        {
            if (e.State == ObjectState.New)
            {
                if (PRIBENIXConfig.Instance().EnableDistributedStorage)
                {
                    // A new client is created for every event, using the
                    // "ForumToggleTemporaryAttachments" configuration name.
                    var forumAttachmentManageClient = new AttachmentManageClient("ForumToggleTemporaryAttachments");
                    forumAttachmentManageClient.ToggleTemporaryAttachmentsForForum(forumPost.PostID, forumPost.UserID, forumPost.SectionID);
                }
                else
                {
                    ForumAttachmentManager.Instance().ToggleTemporaryAttachments(forumPost.PostID, forumPost.UserID, forumPost.SectionID);
                }
            }
        }


        void eventManager_AfterForumThreadChange(Forum.ForumThread forumThread, GlobalEventArgs e)
        {
            if (e.State == ObjectState.New)
            {
                if (PRIBENIXConfig.Instance().EnableDistributedStorage)
                {
                    var forumAttachmentManageClient = new AttachmentManageClient("ForumToggleTemporaryAttachments");
                    // The thread's PostID, not its ThreadID, is passed, so the call receives the
                    // same kind of arguments the post handler sends.
                    forumAttachmentManageClient.ToggleTemporaryAttachmentsForForum(forumThread.PostID, forumThread.UserID, forumThread.SectionID);
                }
                else
                {
                    ForumAttachmentManager.Instance().ToggleTemporaryAttachments(forumThread.PostID, forumThread.UserID, forumThread.SectionID);
                }
            }
        }
    }
}

// Stand-in for the WCF client AttachmentManageClient (a generated service proxy, not served by any
// package): with distributed storage the forum asks an attachment service to join a post's temporary
// attachments. This replacement holds the one member the forum calls and hands on to the local
// ForumAttachmentManager, which does the same work in this process.
using DalroNia.Forum;

namespace DalroNia.Forum.Advanced.WCF
{
    /// <summary>
    /// 附件管理服务的客户端（本进程内完成）
    /// </summary>
    public class AttachmentManageClient
    {
        public AttachmentManageClient(string endpointConfigurationName)
        {
        }

        /// <summary>
        /// 把用户在版块中的临时附件归入贴子
        /// </summary>
        public void ToggleTemporaryAttachmentsForForum(int postID, int userID, int sectionID)
        {
            ForumAttachmentManager.Instance().ToggleTemporaryAttachments(postID, userID, sectionID);
        }
    }
}

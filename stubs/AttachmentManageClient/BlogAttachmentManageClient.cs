// Stand-in for the blog's WCF client AttachmentManageClient (a generated service proxy, not served by any
// package): with distributed storage the blog asks an attachment service to join a new post's temporary
// attachments. This replacement holds the one member the blog calls and hands on to the local
// BlogAttachmentManager, which does the same work in this process.
using System.Collections.Generic;
using DalroNia.Blog;

namespace DalroNia.Blog.Advanced.WCF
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
        /// 把用户的临时附件归入日志
        /// </summary>
        public void ToggleTemporaryAttachmentsForBlog(int threadID, int userID, IList<int> attachmentIDs)
        {
            BlogAttachmentManager.Instance().ToggleTemporaryAttachments(threadID, userID, attachmentIDs);
        }
    }
}

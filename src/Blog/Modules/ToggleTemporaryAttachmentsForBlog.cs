/*
 * After a blog thread is first saved, passes its ID and owner to ToggleTemporaryAttachments. It
 * goes through the WCF attachment client when distributed storage is enabled, and through the
 * local BlogAttachmentManager otherwise. Changes to a thread in any state other than New are
 * ignored.
 */
using System.Xml.Linq;
using DalroNia.Common;
using DalroNia.Blog;
using DalroNia.Configuration;
using DalroNia.Blog.Advanced.WCF;

namespace DalroNia.Blog.Modules
{
    public class ToggleTemporaryAttachmentsForBlog : IBlogModule
    {
        public void Init(BlogEventManager em, XElement xElement)
        {
            em.AfterBlogThreadChange += new BlogThreadEventHandler(em_AfterBlogThreadChange);
        }

        private void em_AfterBlogThreadChange(BlogThread blogThread, GlobalEventArgs e)
        {
            if (e.State == ObjectState.New)
            {
                if (PRIBENIXConfig.Instance().EnableDistributedStorage) //如果启用分布式存储，则通过WCF调用
                {
                    AttachmentManageClient client = new AttachmentManageClient("BlogToggleTemporaryAttachments");
                    client.ToggleTemporaryAttachmentsForBlog(blogThread.ThreadID, blogThread.OwnerUserID, null);
                }
                else
                {
                    BlogAttachmentManager.Instance().ToggleTemporaryAttachments(blogThread.ThreadID, blogThread.OwnerUserID, null);
                }
            }
        }
    }
}

/*
 * Hooks the em_FilterAttachmentInBody handler to the FilterAttachmentInBody service event when the
 * module is initialised.
 */
using DalroNia.Common;
using System.Xml.Linq;

namespace DalroNia.Blog.Modules
{
    public partial class FilterBlogAttachmentsInBody : IServiceModule
    {
        public void Init(ServiceEventManager em, XElement xElement)
        {
            em.FilterAttachmentInBody += new FilterAttachmentInBodyEventHandler(em_FilterAttachmentInBody);
        }
    }
}

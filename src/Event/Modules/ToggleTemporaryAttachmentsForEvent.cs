/*
 * When a new event thread is created, passes its EventID and creator's UserID to
 * EventAttachmentManager.ToggleTemporaryAttachments. Events in other states are ignored.
 */
using System.Xml.Linq;
using System.Web;
using DalroNia.Common;

namespace DalroNia.Event.Modules
{
    /// <summary>
    /// 切换临时附件
    /// </summary>
    public class ToggleTemporaryAttachmentsForEvent : IEventModule
    {
        #region IEventModule 成员

        public void Init(EventEventManager em, XElement xElement)
        {
            em.AfterEventChange += new EventEventHandler(em_AfterEventChange);
        }

        void em_AfterEventChange(EventThread EventThread, GlobalEventArgs e)
        {
            if (e.State == ObjectState.Create)
            {
                EventAttachmentManager.Instance().ToggleTemporaryAttachments(EventThread.EventID, EventThread.UserID);
            }
        }

        #endregion
    }
}

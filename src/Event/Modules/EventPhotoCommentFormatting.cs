/*
 * Normalizes a photo comment's text before it is created or updated, by handling the event
 * manager's before-change event. Author is stored as single-line plain text and Body as multi-line
 * plain text, and emoticons are transformed when the site configuration enables them.
 */
using System.Xml.Linq;

namespace DalroNia.Event.Modules
{
    public class EventPhotoCommentFormatting : IEventModule
    {
        #region IEventModule 成员

        /// <summary>
        /// Only subscribes the handler; the configuration node is not read.
        /// </summary>
        public void Init(EventEventManager em, XElement node)
        {
            em.BeforEventPhotoCommentChange += new EventPhotoCommentEventHandler(em_BeforEventPhotoCommentChange);
        }

        void em_BeforEventPhotoCommentChange(EventPhotoComment eventPhotoComment, DalroNia.Common.GlobalEventArgs e)
        {
            // Other object states leave the comment untouched.
            if (e.State == DalroNia.Common.ObjectState.Create || e.State == DalroNia.Common.ObjectState.Update)
            {
                eventPhotoComment.Author = DalroNia.Common.Formatter.FormatSingleLinePlainTextForStorage(eventPhotoComment.Author);
                eventPhotoComment.Body = DalroNia.Common.Formatter.FormatMultiLinePlainTextForStorage(eventPhotoComment.Body, true);

                if (DalroNia.Configuration.PRIBENIXConfig.Instance().EnableEmoticon)
                    eventPhotoComment.Body = DalroNia.Common.Smilies.EmoticonTransforms(eventPhotoComment.Body);
            }
        }        

        #endregion
    }
}

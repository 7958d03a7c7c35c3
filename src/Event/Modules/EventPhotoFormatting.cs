/*
 * Normalizes a photo's text fields before the photo is created or updated, by handling the event
 * manager's before-change event. FriendlyFileName is stored as single-line plain text and
 * Description as multi-line plain text, with emoticons transformed when the site configuration
 * enables them.
 */
using System.Xml.Linq;

namespace DalroNia.Event.Modules
{
    public class EventPhotoFormatting : IEventModule
    {
        #region IEventModule 成员

        /// <summary>
        /// Only subscribes the handler; the configuration node is ignored.
        /// </summary>
        public void Init(EventEventManager em, XElement node)
        {
            em.BeforEventPhotoChange += new EventPhotoEventHandler(em_BeforEventPhotoChange);
        }

        void em_BeforEventPhotoChange(EventPhoto eventPhoto, DalroNia.Common.GlobalEventArgs e)
        {
            // Other object states leave the photo unchanged.
            if (e.State == DalroNia.Common.ObjectState.Create || e.State == DalroNia.Common.ObjectState.Update)
            {
                eventPhoto.FriendlyFileName = DalroNia.Common.Formatter.FormatSingleLinePlainTextForStorage(eventPhoto.FriendlyFileName);
                eventPhoto.Description = DalroNia.Common.Formatter.FormatMultiLinePlainTextForStorage(eventPhoto.Description, true);

                if (DalroNia.Configuration.PRIBENIXConfig.Instance().EnableEmoticon)
                    eventPhoto.Description = DalroNia.Common.Smilies.EmoticonTransforms(eventPhoto.Description);
            }
        }        

        #endregion
    }
}

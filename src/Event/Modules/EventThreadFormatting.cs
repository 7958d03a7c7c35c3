/*
 * Cleans event data before it is saved. On create or update it reformats the name, location and
 * pay description as single-line plain text and scrubs the HTML body. It then applies censorship
 * to the body when the site enables it.
 */
using System.Xml.Linq;
using DalroNia.Common;
using DalroNia.Utils;


namespace DalroNia.Event.Modules
{
    /// <summary>
    /// 格式化活动
    /// </summary>
    public class EventThreadFormatting: IEventModule
    {
        public void Init(EventEventManager em, XElement node)
        {
            em.BeforeEventChange += new EventEventHandler(em_BeforeEventChange);
        }

        private void em_BeforeEventChange(EventThread eventThread, GlobalEventArgs e)
        {
            if (e.State == ObjectState.Create || e.State == ObjectState.Update)
            {
                // CheckPostDate runs only for new events, not for edits.
                if (e.State == ObjectState.Create)
                    Globals.CheckPostDate();

                eventThread.EventName = Formatter.FormatSingleLinePlainTextForStorage(eventThread.EventName);
                eventThread.Location = Formatter.FormatSingleLinePlainTextForStorage(eventThread.Location);
                eventThread.PayDescription = Formatter.FormatSingleLinePlainTextForStorage(eventThread.PayDescription);
                eventThread.BodyForDataTransmission = HtmlScrubber.Clean(eventThread.BodyForDataTransmission, false, true);

                if (SiteSettingsManager.GetSiteSettings().EnableCensorship)
                {
                    // Censoring runs on the already scrubbed body, so the two steps must keep this
                    // order.
                    eventThread.BodyForDataTransmission = Censors.CensorPost(eventThread.BodyForDataTransmission);
                }
            }
        }


    }



}

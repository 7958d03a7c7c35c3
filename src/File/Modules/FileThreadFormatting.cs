/*
 * Registers a handler that runs before a file thread is created or updated and readies it for
 * storage. On creation only, it runs a post-date check and, if the site setting is on, records the
 * client IP address. On both create and update, it formats the subject as single-line plain text,
 * scrubs the body HTML and, when censorship is enabled, censors the body. Other states pass
 * through unchanged.
 */
using System.Xml.Linq;
using DalroNia.Common;
using DalroNia.Utils;

namespace DalroNia.File.Modules
{
    internal class FileThreadFormatting : IFileModule
    {
 

        #region IFileModule 成员

        public void Init(FileEventManager em, XElement node)
        {
            em.BeforeFileThreadChange += new FileThreadEventHandler(em_BeforeFileThreadChange);
        }

        #endregion

        void em_BeforeFileThreadChange(FileThread fileThread, GlobalEventArgs e)
        {
            if (e.State == ObjectState.Create || e.State == ObjectState.Update)
            {
                if(e.State == ObjectState.Create)
                    Globals.CheckPostDate();
               
                if (e.State == ObjectState.Create 
                    && SiteSettingsManager.GetSiteSettings().EnableTrackPostsByIP)
                    fileThread.UserHostAddress = WebUtils.IPAddress;

                fileThread.Subject = Formatter.FormatSingleLinePlainTextForStorage(fileThread.Subject);

                fileThread.BodyForDataTransmission = HtmlScrubber.Clean(fileThread.BodyForDataTransmission, false, true);

                // Censoring runs after scrubbing, so it sees the cleaned body rather than the raw
                // input.
                if (SiteSettingsManager.GetSiteSettings().EnableCensorship)
                {
                    fileThread.BodyForDataTransmission = Censors.CensorPost(fileThread.BodyForDataTransmission);
                }
            }
        }
    }
}

/*
 * Cleans a weblog's name and description just before it is created or updated. Init hooks
 * BeforeWeblogChange, and the handler HTML-decodes both fields and then passes them through the
 * censor when the site enables censorship.
 */
using System.Xml;
using DalroNia.Common;
using DalroNia.Utils;
using System.Xml.XPath;
using DalroNia.Configuration;
using DalroNia.Web;
namespace DalroNia.Blog.Modules
{
    public class WeblogFormatting : IBlogModule
    {
        public void Init(BlogEventManager em, System.Xml.Linq.XElement node)
        {
            em.BeforeWeblogChange += new WeblogEventHandler(em_BeforeWeblogChange);
        }

        private void em_BeforeWeblogChange(Weblog weblog, GlobalEventArgs e)
        {
            if (e.State == ObjectState.Create || e.State == ObjectState.Update)
            {
                // Decoding comes first, so the censor sees decoded text rather than entity-encoded
                // text.
                weblog.WeblogName = WebUtils.HtmlDecode(weblog.WeblogName);
                weblog.Description = WebUtils.HtmlDecode(weblog.Description);

                if (SiteSettingsManager.GetSiteSettings().EnableCensorship)
                {
                    weblog.WeblogName = Censors.CensorPost(weblog.WeblogName);
                    weblog.Description = Censors.CensorPost(weblog.Description);
                }
            }
        }
    }
}

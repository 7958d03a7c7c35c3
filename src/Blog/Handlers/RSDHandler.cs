/*
 * Serves an RSD (Really Simple Discovery) XML document for one user's blog, so blog clients can
 * find the MetaWeblog endpoint. The owner comes from the "OwnerUserID" query value. A missing or
 * unknown user ends the request without writing anything. The document gives the user's blog home
 * page, the site's MetaWeblog URL, and the user ID as blogID.
 */
using System.Text;
using System.Web;
using System.Xml;
using System.Web.UI;
using DalroNia.Web;
using DalroNia.Common;
using DalroNia.Utils;
using DalroNia.Configuration;

namespace DalroNia.Blog.Handlers
{
    public class RSDHandler : IHttpHandler
    {
        public void ProcessRequest(HttpContext context)
        {
            int targetUserID = context.Request.QueryString.GetInt("OwnerUserID", 0);
            if (targetUserID == 0) return;

            User targetUser = Users.GetUser(targetUserID, false);

            if (targetUser == null) return;

            context.Response.ContentType = "text/xml";

            XmlTextWriter writer = new XmlTextWriter(context.Response.OutputStream, Encoding.UTF8);

            writer.WriteStartElement("rsd");
            writer.WriteAttributeString("version", "1.0");

            writer.WriteStartElement("service");

            writer.WriteElementString("engineName", "Metaweblog API");
            writer.WriteElementString("engineLink", "http://engine.example");
            writer.WriteElementString("homePageLink", WebUtils.FullPath(SiteUrls.Instance().UserChannelHome(targetUser, ApplicationIDs.Instance().Blog())));

            writer.WriteStartElement("apis");
            writer.WriteStartElement("api");
            writer.WriteAttributeString("name", "MetaWeblog");
            writer.WriteAttributeString("blogID", targetUser.UserID.ToString());
            writer.WriteAttributeString("preferred", "true");
            writer.WriteAttributeString("apiLink", WebUtils.FullPath(SiteUrls.Instance().MetaBlog()));
            // These close api and then apis. The next WriteEndElement closes service, and Close
            // ends the still-open rsd root and flushes to the response stream.
            writer.WriteEndElement();
            writer.WriteEndElement();

            writer.WriteEndElement();
            
            writer.Close();
        }

        public bool IsReusable
        {
            get { return true; }
        }
    }
}

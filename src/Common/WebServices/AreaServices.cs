/*
 * Web service that returns areas as XML strings for linked drop-down lists. GetRootAreas and
 * GetChildAreas each fetch a list from Areas and serialize it through ToXml.
 */
using System.Collections.Generic;
using System.Text;
using System.Web;
using System.Web.Services;
using System.Xml;

namespace DalroNia.Common.WebServices
{
    [WebService(Name = "AreaService", Description = "获取区域数据，用于区域联动下拉框", Namespace = "http://www.portal.example")]
    public class AreaService : System.Web.Services.WebService
    {
        public AreaService()
        {
            
        }

        [WebMethod]
        public string GetRootAreas()
        {
            List<Area> areas = Areas.GetRootAreas();

           return ToXml(areas);
        }

        [WebMethod]
        public string GetChildAreas(int parentAreaID)
        {
            List<Area> areas = Areas.GetChildAreas(parentAreaID);

            return ToXml(areas);
        }

        /// <summary>
        /// Builds flat, unindented XML. One area with ID 5 named A gives &lt;?xml version="1.0"
        /// encoding="UTF-8"
        /// ?&gt;&lt;areas&gt;&lt;area&gt;&lt;id&gt;5&lt;/id&gt;&lt;name&gt;A&lt;/name&gt;&lt;/area&gt;&lt;/areas&gt;.
        /// A null list gives an empty string, and an empty list gives the declaration followed by
        /// &lt;areas /&gt;.
        /// </summary>
        private string ToXml(List<Area> areas)
        {
            if (areas == null)
                return string.Empty;

            StringBuilder sb = new StringBuilder();
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.OmitXmlDeclaration = true;
            settings.Indent = false;

            using (XmlWriter writer = XmlWriter.Create(sb, settings))
            {
                // The declaration is written raw because OmitXmlDeclaration suppresses the
                // writer's own, which would name UTF-16 for a StringBuilder target.
                writer.WriteRaw(@"<?xml version=""1.0"" encoding=""UTF-8"" ?>");
                writer.WriteStartElement("areas");

                foreach (Area area in areas)
                {
                    writer.WriteStartElement("area");

                    writer.WriteElementString("id", area.AreaID.ToString());
                    writer.WriteElementString("name", area.Name);

                    writer.WriteEndElement();
                }
                writer.WriteEndElement();

                writer.Flush();
                writer.Close();
            }
            string str = sb.ToString();
            return sb.ToString();
        }
    }
}

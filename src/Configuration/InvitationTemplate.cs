/*
 * Holds one invitation template read from an XML node. The constructor copies the TemplateName,
 * ApplicationID and TransportMode attributes and the text of the Subject and Body child elements
 * into fields, and each property returns or replaces one of those values.
 */
using System;
using System.Xml;
using DalroNia.Common;

namespace DalroNia.Configuration
{
    public class InvitationTemplate
    {
        private string templateName = String.Empty;
        private string subject = String.Empty;
        private string body = String.Empty;
        private int applicationID = ApplicationIDs.Instance().Friend();
        private InvitationTransportModes transportMode = InvitationTransportModes.Message;
        /// <summary>
        /// The attributes and child elements read here must all be present. A missing one leaves
        /// null where a value is expected, and the access throws.
        /// </summary>
        public InvitationTemplate(XmlNode node)
        {
            templateName = node.Attributes["TemplateName"].Value;
            // A non-numeric ApplicationID makes TryParse write 0 into the field, which replaces
            // the Friend ID set at the field's declaration.
            int.TryParse(node.Attributes["ApplicationID"].Value, out applicationID);
            // Enum.Parse is case-sensitive here and throws on a name that InvitationTransportModes
            // does not define.
            transportMode = (InvitationTransportModes)Enum.Parse(transportMode.GetType(), node.Attributes["TransportMode"].Value);
            this.Subject = node.SelectSingleNode("Subject").InnerText;
            this.Body = node.SelectSingleNode("Body").InnerText;
        }
        
        public string TemplateName
        {
            get { return templateName; }
            set { templateName = value; }
        }
        public string Subject
        {
            get { return subject; }
            set { subject = value; }
        }
        public string Body
        {
            get { return body; }
            set { body = value; }
        }
        public int ApplicationID
        {
            get { return applicationID; }
            set { applicationID = value; }
        }
        public InvitationTransportModes TransportMode
        {
            get { return transportMode; }
            set { transportMode = value; }
        }
    }
}

using System.Xml.Serialization;
using DalroNia.Application;



namespace DalroNia.Blog
{
    /// <summary>
    /// Summary description for WeblogAttachmentSettings.
    /// </summary>
    [XmlRoot("AttachmentSettings")]
    public class WeblogAttachmentSettings : AttachmentSettings
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public WeblogAttachmentSettings()
        {
        }
    }
}

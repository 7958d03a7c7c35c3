using System.Xml.Serialization;
using DalroNia.Application;
using DalroNia.Common;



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

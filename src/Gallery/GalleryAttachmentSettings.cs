/*
 * Gallery-specific attachment settings, read from the AttachmentSettings node by XML
 * serialization. Uploads default to "~/Uploads/Gallery/", and watermarking stays on unless the
 * enableWatermark attribute turns it off.
 */
using System;
using System.Xml.Serialization;

using DalroNia.Common;

namespace DalroNia.Gallery
{
    /// <summary>
    /// 相册图片的附件设置(GalleryConfiguration 的 AttachmentSettings 节点)
    /// </summary>
    [Serializable]
    [XmlRoot("AttachmentSettings")]
    public class GalleryAttachmentSettings : AttachmentSettings
    {
        public GalleryAttachmentSettings()
        {
            // Set in the constructor so this default is in place before XmlSerializer assigns any
            // configured value.
            FileSystemStorageLocation = "~/Uploads/Gallery/";
        }

        private bool enableWatermark = true;
        /// <summary>
        /// 上传的图片是否加水印
        /// </summary>
        [XmlAttribute("enableWatermark")]
        public bool EnableWatermark
        {
            get { return enableWatermark; }
            set { enableWatermark = value; }
        }
    }
}

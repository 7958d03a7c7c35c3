/*
 * Attachment limits read from the XML attributes of an attachmentSettings element. The field
 * defaults stay in force when an attribute is missing, because XmlSerializer sets only the
 * attributes it finds. CalculateFileSystemStorageLocation turns the configured location into a
 * physical path through WebUtils.
 */
using System;
using System.Xml.Serialization;

using DalroNia.Utils;

namespace DalroNia.Common
{
    /// <summary>
    /// 附件设置（各应用的配置中读取）
    /// </summary>
    [Serializable]
    [XmlRoot("attachmentSettings")]
    public class AttachmentSettings
    {
        private int maxAttachmentSize = 2048;
        /// <summary>
        /// 附件大小上限（KB）
        /// </summary>
        [XmlAttribute("maxAttachmentSize")]
        public int MaxAttachmentSize
        {
            get { return maxAttachmentSize; }
            set { maxAttachmentSize = value; }
        }

        /// <summary>
        /// Kept as one comma-separated string; splitting and matching are left to callers.
        /// </summary>
        private string extensions = "jpg,jpeg,gif,png,bmp";
        /// <summary>
        /// 允许的扩展名（逗号分隔）
        /// </summary>
        [XmlAttribute("extensions")]
        public string Extensions
        {
            get { return extensions; }
            set { extensions = value; }
        }

        /// <summary>
        /// The default is an application-relative path, which is why the physical path has to be
        /// calculated.
        /// </summary>
        private string fileSystemStorageLocation = "~/Uploads/Attachments/";
        /// <summary>
        /// 存放目录（虚拟路径或物理路径）
        /// </summary>
        [XmlAttribute("fileSystemStorageLocation")]
        public string FileSystemStorageLocation
        {
            get { return fileSystemStorageLocation; }
            set { fileSystemStorageLocation = value; }
        }

        /// <summary>
        /// 存放目录的物理路径
        /// </summary>
        public string CalculateFileSystemStorageLocation()
        {
            return WebUtils.GetPhysicalFilePath(FileSystemStorageLocation);
        }
    }
}

/*
 * Describes a stored file attached to a content item and opens it through FileStorageProvider.
 * File and OpenReadStream both look the file up again on each call using Directory and FileName.
 * Both return null when either value is empty or the provider finds no file.
 */
using System;
using System.IO;

using DalroNia.Common;

namespace DalroNia.Application
{
    /// <summary>
    /// 附件（属于某个内容，存放在该内容的目录中）
    /// </summary>
    [Serializable]
    public class Attachment : AttachmentBase
    {
        public Attachment()
        {
        }

        /// <summary>
        /// 以存储名称及文件名创建附件
        /// </summary>
        public Attachment(string storageProviderName, string fileName)
        {
            // Only FileName is set here; until Directory is assigned, File and OpenReadStream
            // return null.
            FileName = fileName;
        }

        /// <summary>
        /// 以上传的文件创建附件
        /// </summary>
        public Attachment(System.Web.HttpPostedFileBase postedFile)
            : base(postedFile)
        {
        }

        /// <summary>
        /// 附件ID
        /// </summary>
        public int AttachmentID { get; set; }

        /// <summary>
        /// 所属内容ID
        /// </summary>
        public int AssociateID { get; set; }

        /// <summary>
        /// 存放目录（物理路径）
        /// </summary>
        public string Directory { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime DateCreated { get; set; }

        /// <summary>
        /// 附件所有者（如相册主人）
        /// </summary>
        public int OwnerID { get; set; }

        /// <summary>
        /// 上传附件的用户
        /// </summary>
        public int UserID { get; set; }

        /// <summary>
        /// 存储中的附件文件，没有时为 null
        /// </summary>
        public IFile File
        {
            get
            {
                // Without both parts there is nothing to look up, so null is returned before the
                // provider is asked.
                if (string.IsNullOrEmpty(Directory) || string.IsNullOrEmpty(FileName))
                    return null;
                return FileStorageProvider.Instance().GetFile(Directory, FileName);
            }
        }

        /// <summary>
        /// 以只读方式打开附件文件
        /// </summary>
        public override Stream OpenReadStream()
        {
            if (string.IsNullOrEmpty(Directory) || string.IsNullOrEmpty(FileName))
                return null;
            IFile file = FileStorageProvider.Instance().GetFile(Directory, FileName);
            // A missing file gives null rather than an exception, so callers must check the stream
            // before reading.
            return file == null ? null : file.OpenReadStream();
        }
    }
}

/*
 * Represents an uploaded file held in temporary storage. Each instance gets a fresh Guid, and its
 * stored name is that Guid, a hyphen and FileName, placed in a per-user folder that MakeDirectory
 * builds under the configured TemporaryAttachmentPath. File fetches the handle from
 * FileStorageProvider and caches it, and OpenReadStream reads through it.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using System.Security.Cryptography;
using System.Web;

using DalroNia.Common;
using DalroNia.Configuration;

using DalroNia.Utils;

namespace DalroNia.Application
{
    public class TemporaryAttachment : AttachmentBase
    {
        public TemporaryAttachment()
        {
            // Both constructors assign a new Guid, so two uploads with the same FileName still get
            // distinct stored names.
            attachmentID = Guid.NewGuid();
        }

        public TemporaryAttachment(HttpPostedFileBase postedFile)
            : base(postedFile)
        {
            attachmentID = Guid.NewGuid();
        }

        #region Variables

        /// <summary>
        /// 编号
        /// </summary>
        private Guid attachmentID = Guid.Empty;

        private int applicationID;

        /// <summary>
        /// 所属栏目编号
        /// </summary>
        private int sectionID = 0;

        /// <summary>
        /// 所属用户编号
        /// </summary>
        private int userID = 0;

        /// <summary>
        /// 创建时间
        /// </summary>
        private DateTime dateCreated;

        /// <summary>
        /// Cached by the File property on first access; later changes to UserID, AttachmentID or
        /// FileName do not refresh it.
        /// </summary>
        private IFile _file = null;
        #endregion

        #region Properties

        /// <summary>
        /// 编号
        /// </summary>
        public Guid AttachmentID
        {
            get { return this.attachmentID; }
            set { this.attachmentID = value; }
        }

        public int ApplicationID
        {
            get { return applicationID; }
            set { applicationID = value; }
        }

        /// <summary>
        /// 所属栏目编号
        /// </summary>
        public int SectionID
        {
            get { return this.sectionID; }
            set { this.sectionID = value; }
        }

        /// <summary>
        /// 所属用户编号
        /// </summary>
        public int UserID
        {
            get { return this.userID; }
            set { this.userID = value; }
        }


        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime DateCreated
        {
            get { return this.dateCreated; }
            set { this.dateCreated = value; }
        }

        /// <summary>
        /// 数据是否包含创建日期字段
        /// </summary>
        public bool HasDateCreated
        {
            get
            {
                try
                {
                    return DateCreated.Year > 0;
                }
                catch
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// 物理文件地址
        /// </summary>
        public string PhysicalFilePath
        {
            get
            {
                // Must build the same folder and name as the File property does (Guid, hyphen,
                // FileName), or the two would refer to different files.
                return System.IO.Path.Combine(MakeDirectory(UserID), string.Format("{0}-{1}", AttachmentID.ToString(), this.FileName));
            }
        }

        public IFile File
        {
            get
            {
                if (_file == null)
                    _file = FileStorageProvider.Instance().GetFile(MakeDirectory(UserID), string.Format("{0}-{1}", AttachmentID.ToString(), this.FileName));
                return _file;
            }
        }

        #endregion


        public override Stream OpenReadStream()
        {
            // Returns null when the provider supplies no file for the computed name.
            if (File != null)
                return File.OpenReadStream();
            return null;
        }



        /// <summary>
        /// 根据用户编号生成存储目录。Pattern为 xxx/xxx/xxx/uid
        /// </summary>
        /// <param name="userID"></param>
        /// <returns></returns>
        private static string MakeDirectory(int userID)
        {

            // Pads the ID to nine digits and cuts it into three groups. For example, 12345 becomes
            // "000012345", giving the segments "000", "012" and "345".
            string uid = userID.ToString().PadLeft(9, '0');

            FileStorageProvider flProvider = FileStorageProvider.Instance();
            string path = flProvider.MakeDirectory(uid.Substring(0, 3), uid.Substring(3, 3), uid.Substring(6, 3));

            // Joins the provider's folder onto the physical form of the configured temporary
            // attachment path.
            return System.IO.Path.Combine(WebUtils.GetPhysicalFilePath(PRIBENIXConfig.Instance().TemporaryAttachmentPath), path);
        }

    }

}

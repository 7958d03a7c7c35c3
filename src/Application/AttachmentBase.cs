/*
 * Holds the metadata shared by uploaded files: stored name, display name, size in bytes, MIME
 * type, image dimensions and a remote flag. The upload constructor fills these from an
 * HttpPostedFileBase. Subclasses supply the file's bytes through OpenReadStream.
 */
using System;
using System.IO;
using System.Web;
using System.Data.SqlClient;

using DalroNia.Common;

namespace DalroNia.Application
{
    public abstract class AttachmentBase
    {
        public AttachmentBase()
        { }

        /// <summary>
        /// Copies size and type from the upload and keeps only the part of the client path after
        /// the last backslash or slash. LastIndexOfAny returns -1 when neither occurs, so the +1
        /// then keeps the whole name. For example, "C:\docs\a.txt" becomes "a.txt".
        /// </summary>
        public AttachmentBase(HttpPostedFileBase postedFile)
        {
            this.contentSize = postedFile.ContentLength;
            // Assigns the field directly, so the pjpeg rewrite in the ContentType setter does not
            // apply to values set by this constructor.
            this.contentType = postedFile.ContentType;
            this.FileName = postedFile.FileName.Substring(postedFile.FileName.LastIndexOfAny(new char[] { '\\', '/' }) + 1);
            // Set explicitly here, although the getter would fall back to FileName anyway while
            // the alias is null.
            this.FriendlyFileName = this.FileName;
            this.isRemote = false;
        }

        #region Variables

        /// <summary>
        /// 文件姓名
        /// </summary>
        private string fileName;

        /// <summary>
        /// 文件别名
        /// </summary>
        private string friendlyfileName;

        /// <summary>
        /// 文件大小（单位为bytes）
        /// </summary>
        private long contentSize = 0;

        /// <summary>
        /// MIME-Type类型
        /// </summary>
        private string contentType;

        private bool isRemote = false;
        private int height = 0;
        private int width = 0;

        #endregion

        #region Properties

        /// <summary>
        /// 文件姓名
        /// </summary>
        public string FileName
        {
            get { return this.fileName; }
            set { this.fileName = value; }
        }

        /// <summary>
        /// 文件别名
        /// </summary>
        public string FriendlyFileName
        {
            get
            {
                // Falls back to FileName until an alias is assigned; assigning null later restores
                // the fallback.
                if (friendlyfileName == null)
                    return this.FileName;

                return friendlyfileName;
            }
            set { this.friendlyfileName = value; }
        }

        /// <summary>
        /// 文件大小（单位为bytes）
        /// </summary>
        public long ContentSize
        {
            get { return this.contentSize; }
            set { this.contentSize = value; }
        }


        /// <summary>
        /// MIME-Type类型
        /// </summary>
        public string ContentType
        {
            get { return this.contentType; }
            set
            {
                // Rewrites the subtype text, so "image/pjpeg" is stored as "image/jpeg" and then
                // compares equal to ordinary JPEG types.
                this.contentType = value.Replace("pjpeg", "jpeg");
            }
        }

        public bool IsRemote
        {
            get { return this.isRemote; }
            set { this.isRemote = value; }
        }

        public int Height
        {
            get { return this.height; }
            set { this.height = value; }
        }

        public int Width
        {
            get { return this.width; }
            set { this.width = value; }
        }

        public string Friendlylength
        {
            // Only the displayed text is derived here; the size itself stays a raw byte count in
            // ContentSize.
            get { return Formatter.FormatFriendlyFileSize(ContentSize); }
        }

        public bool IsImage
        {
            get
            {
                // Tests for the substring "image" anywhere in the type, case-sensitively, so
                // "image/png" gives true. A null type counts as not an image.
                if (ContentType != null)
                    return ContentType.IndexOf("image") > -1;
                return false;
            }
        }

        /// <summary>
        /// 以只读方式打开文件流
        /// </summary>
        /// <returns></returns>
        public abstract Stream OpenReadStream();
        #endregion

    }

}

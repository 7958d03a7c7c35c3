/*
 * A forum attachment is the shared Attachment plus a storage name, a hidden flag, a point price
 * and a download count; one constructor fills size, type and display name from an upload.
 */
using System;
using System.Web;
using DalroNia.Application;

namespace DalroNia.Forum
{
    /// <summary>
    /// 论坛附件（可隐藏、可出售）
    /// </summary>
    [Serializable]
    public class ForumAttachment : Attachment
    {
        public ForumAttachment()
        {
        }

        /// <summary>
        /// 以存储名称及上传的文件（可为null）创建附件
        /// </summary>
        public ForumAttachment(string storageProviderName, HttpPostedFileBase postedFile)
        {
            StorageProviderName = storageProviderName;
            if (postedFile != null)
            {
                ContentSize = postedFile.ContentLength;
                ContentType = postedFile.ContentType;
                // Keeps only the text after the last backslash or slash, so a full path such as
                // C:\docs\a.txt becomes a.txt; with no separator LastIndexOfAny gives -1 and
                // Substring(0) keeps the whole name.
                FriendlyFileName = postedFile.FileName.Substring(postedFile.FileName.LastIndexOfAny(new char[] { '\\', '/' }) + 1);
            }
        }

        /// <summary>
        /// 存储名称
        /// </summary>
        public string StorageProviderName { get; set; }

        /// <summary>
        /// 是否隐藏（回复后可见）
        /// </summary>
        public bool IsHidden { get; set; }

        /// <summary>
        /// 售价（积分），0 为免费
        /// </summary>
        public int Price { get; set; }

        /// <summary>
        /// 下载次数
        /// </summary>
        public int DownloadCount { get; set; }
    }
}

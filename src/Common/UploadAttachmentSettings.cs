namespace DalroNia.Common
{
    /// <summary>
    /// 编辑器中上传附件（SWFUpload）的设置，交给视图 Controls/UploadAttachmentInEditer.ascx
    /// </summary>
    public class UploadAttachmentSettings
    {
        /// <summary>
        /// 附件所属的内容ID（0 表示临时附件）
        /// </summary>
        public int AssociateID { get; set; }

        /// <summary>
        /// 允许的文件类型，如“*.jpg;*.gif;”
        /// </summary>
        public string FileTypes { get; set; }

        /// <summary>
        /// 上传处理程序的地址
        /// </summary>
        public string UploadUrl { get; set; }

        /// <summary>
        /// This is the address of the Flash movie that SWFUpload loads.
        /// </summary>
        public string FlashUrl { get; set; }

        /// <summary>
        /// 一次最多上传的文件数
        /// </summary>
        public int FileQueryLimit { get; set; }

        /// <summary>
        /// 单个文件的大小上限（KB）
        /// </summary>
        public string FileSizeLimit { get; set; }

        /// <summary>
        /// 上传完成后调用的脚本函数
        /// </summary>
        public string QueueCompleteCallback { get; set; }

        public bool IsImage { get; set; }
    }
}

namespace DalroNia.Blog
{
    /// <summary>
    /// 日志图片附件的尺寸
    /// </summary>
    public enum BlogPhotoTypes
    {
        /// <summary>
        /// 原图
        /// </summary>
        Original = 0,

        /// <summary>
        /// 缩略图
        /// </summary>
        Thumbnail = 1,

        /// <summary>
        /// 中等尺寸
        /// </summary>
        Medium = 2
    }
}

namespace DalroNia.Common
{
    /// <summary>
    /// 内容类型图标的尺寸
    /// </summary>
    public enum ContentTypeThumbnailSize
    {
        /// <summary>
        /// 小图标
        /// </summary>
        Small = 0,

        /// <summary>
        /// 大图标
        /// </summary>
        Large = 1
    }
}

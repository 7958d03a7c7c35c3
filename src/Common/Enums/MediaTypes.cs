namespace DalroNia.Common
{
    /// <summary>
    /// 第三方媒体网址的类型
    /// </summary>
    public enum MediaTypes
    {
        /// <summary>
        /// 视频
        /// </summary>
        Video = 1,

        /// <summary>
        /// 音频
        /// </summary>
        Radio = 2
    }
}

namespace DalroNia.Common
{
    /// <summary>
    /// 上传图片的水印类型
    /// </summary>
    public enum WatermarkTypes
    {
        /// <summary>
        /// 不加水印
        /// </summary>
        None = 0,

        /// <summary>
        /// 文字水印
        /// </summary>
        Text = 1,

        /// <summary>
        /// 图片水印
        /// </summary>
        Image = 2
    }
}

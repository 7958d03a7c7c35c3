using System;

namespace DalroNia.Common
{
    /// <summary>
    /// 图片缩放设置：目标宽高、是否保持比例、是否放大、是否裁剪、质量及是否加水印
    /// </summary>
    [Serializable]
    public class ImageSettings
    {
        /// <summary>
        /// Quality starts at -1, meaning the encoder default (90 in ImageUtils). Upscale, crop and
        /// watermark start off.
        /// </summary>
        public ImageSettings(int width, int height, bool keepAspectRatio)
        {
            Width = width;
            Height = height;
            KeepAspectRatio = keepAspectRatio;
            Quality = -1;
        }

        /// <summary>
        /// 最大宽度
        /// </summary>
        public int Width { get; set; }

        /// <summary>
        /// 最大高度
        /// </summary>
        public int Height { get; set; }

        /// <summary>
        /// 是否保持宽高比（不裁剪时缩放到宽高之内）
        /// </summary>
        public bool KeepAspectRatio { get; set; }

        /// <summary>
        /// 小于目标尺寸的图片是否放大
        /// </summary>
        public bool EnabledUpScale { get; set; }

        /// <summary>
        /// 是否裁剪为恰好的目标宽高
        /// </summary>
        public bool EnabledCrop { get; set; }

        /// <summary>
        /// JPEG 质量（1-100），小于等于0时用默认值
        /// </summary>
        public int Quality { get; set; }

        /// <summary>
        /// 缩放后是否加水印
        /// </summary>
        public bool EnabledWatermark { get; set; }
    }
}

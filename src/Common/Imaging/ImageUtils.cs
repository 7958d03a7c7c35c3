/*
 * Resizes an image stream according to ImageSettings and re-encodes the result as JPEG. With
 * EnabledCrop the target box is filled and cut from the centre, with KeepAspectRatio the image is
 * fitted inside it, and otherwise it is stretched to exactly Width x Height. Every successful call
 * returns a JPEG stream with ".jpg" as the extension, whatever the input format. EnabledWatermark
 * is not read here.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;

namespace DalroNia.Common
{
    /// <summary>
    /// 图片处理：按 ImageSettings 缩放或裁剪
    /// </summary>
    public static class ImageUtils
    {
        /// <summary>
        /// 按设置缩放（或裁剪）图片，返回处理后的图片流及其扩展名；不是图片时返回 null
        /// </summary>
        public static MemoryStream HandleImage(Stream sourceStream, ImageSettings imageSettings, out string fileNameExtension)
        {
            fileNameExtension = null;
            if (sourceStream.CanSeek)
                sourceStream.Position = 0;

            Image source;
            // Only ArgumentException, meaning the data is not an image, becomes a null result;
            // other exceptions propagate.
            try
            {
                source = Image.FromStream(sourceStream);
            }
            catch (ArgumentException)
            {
                return null;
            }

            using (source)
            {
                Rectangle sourceRect = new Rectangle(0, 0, source.Width, source.Height);
                int width = source.Width;
                int height = source.Height;

                if (imageSettings.EnabledCrop)
                {
                    // 先按较小的缩放比例放满目标框, 再从中间截取
                    double scale = Math.Max((double)imageSettings.Width / source.Width, (double)imageSettings.Height / source.Height);
                    // Without upscaling a small source is not enlarged. Width and height then fall
                    // to the source size, and the crop rectangle maps pixels 1:1.
                    if (scale > 1 && !imageSettings.EnabledUpScale)
                        scale = 1;
                    // Example: source 800x600 and target 200x200 give scale max(0.25, 0.333) =
                    // 0.333 and an output of 200x200. That needs a 600x600 crop at x = (800-600)/2
                    // = 100, y = 0.
                    width = Math.Min(imageSettings.Width, (int)Math.Round(source.Width * scale));
                    height = Math.Min(imageSettings.Height, (int)Math.Round(source.Height * scale));
                    int cropWidth = (int)Math.Round(width / scale);
                    int cropHeight = (int)Math.Round(height / scale);
                    sourceRect = new Rectangle((source.Width - cropWidth) / 2, (source.Height - cropHeight) / 2, cropWidth, cropHeight);
                }
                else if (imageSettings.KeepAspectRatio)
                {
                    // Min picks the ratio at which both sides fit: 800x600 into 200x200 gives
                    // scale 0.25 and an output of 200x150. Max(1, ...) keeps each side at least
                    // one pixel.
                    double scale = Math.Min((double)imageSettings.Width / source.Width, (double)imageSettings.Height / source.Height);
                    if (scale > 1 && !imageSettings.EnabledUpScale)
                        scale = 1;
                    width = Math.Max(1, (int)Math.Round(source.Width * scale));
                    height = Math.Max(1, (int)Math.Round(source.Height * scale));
                }
                else
                {
                    // Stretch mode ignores the aspect ratio and the upscale setting.
                    width = imageSettings.Width;
                    height = imageSettings.Height;
                }

                using (Bitmap target = new Bitmap(width, height))
                {
                    using (Graphics graphics = Graphics.FromImage(target))
                    {
                        graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                        graphics.SmoothingMode = SmoothingMode.HighQuality;
                        graphics.DrawImage(source, new Rectangle(0, 0, width, height), sourceRect, GraphicsUnit.Pixel);
                    }

                    MemoryStream result = new MemoryStream();
                    ImageCodecInfo jpegCodec = null;
                    // Scans the installed encoders for JPEG, and the last match wins.
                    foreach (ImageCodecInfo codec in ImageCodecInfo.GetImageEncoders())
                    {
                        if (codec.FormatID == ImageFormat.Jpeg.Guid)
                            jpegCodec = codec;
                    }
                    EncoderParameters parameters = new EncoderParameters(1);
                    // A quality of zero or less, such as the constructor's -1, becomes 90.
                    parameters.Param[0] = new EncoderParameter(Encoder.Quality, imageSettings.Quality > 0 ? imageSettings.Quality : 90);
                    target.Save(result, jpegCodec, parameters);
                    // The stream is rewound for the caller, which owns it and must dispose it.
                    result.Position = 0;
                    fileNameExtension = ".jpg";
                    return result;
                }
            }
        }
    }
}

/*
 * Stamps a text or image watermark onto a picture and hands back a re-encoded JPEG through the out
 * parameter. Both methods copy the source into a Bitmap through LoadImage, place the mark on a 3x3
 * grid with Locate, apply opacity through AlphaOf and encode with Save. The out stream is null
 * when there is nothing to add (empty text, or a missing or empty path), so callers then keep the
 * original image.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;

namespace DalroNia.Common
{
    /// <summary>
    /// 给图片加水印
    /// </summary>
    public static class Watermark
    {
        /// <summary>
        /// 加文字水印
        /// </summary>
        /// <param name="position">位置：1-9 为九宫格（1 左上，9 右下）</param>
        /// <param name="alpha">不透明度 0-100</param>
        /// <param name="quality">JPEG 质量 0-100</param>
        public static void AddWatermarkText(Stream imageStream, string text, int position, int alpha, int quality, out Stream watermarkedImage)
        {
            watermarkedImage = null;
            if (string.IsNullOrEmpty(text))
                return;

            using (Image image = LoadImage(imageStream))
            using (Graphics g = Graphics.FromImage(image))
            using (Font font = new Font(FontFamily.GenericSansSerif, Math.Max(10, image.Width / 40)))
            using (Brush brush = new SolidBrush(Color.FromArgb(AlphaOf(alpha), Color.White)))
            {
                SizeF size = g.MeasureString(text, font);
                PointF point = Locate(position, image.Width, image.Height, size.Width, size.Height);
                g.DrawString(text, font, brush, point);
                watermarkedImage = Save(image, quality);
            }
        }

        /// <summary>
        /// 加图片水印
        /// </summary>
        public static void AddWatermarkImage(Stream imageStream, string watermarkImagePhysicalPath, int position, int alpha, int quality, out Stream watermarkedImage)
        {
            watermarkedImage = null;
            // A missing or empty path leaves the out stream null.
            if (string.IsNullOrEmpty(watermarkImagePhysicalPath) || !System.IO.File.Exists(watermarkImagePhysicalPath))
                return;

            using (Image image = LoadImage(imageStream))
            using (Image mark = Image.FromFile(watermarkImagePhysicalPath))
            using (Graphics g = Graphics.FromImage(image))
            {
                ColorMatrix matrix = new ColorMatrix();
                // Matrix33 scales the alpha channel of each pixel of the mark: alpha 50 gives
                // 127/255, about 0.5.
                matrix.Matrix33 = AlphaOf(alpha) / 255f;
                using (ImageAttributes attributes = new ImageAttributes())
                {
                    attributes.SetColorMatrix(matrix);
                    PointF point = Locate(position, image.Width, image.Height, mark.Width, mark.Height);
                    // The mark is drawn at its natural size, at the position truncated to whole
                    // pixels.
                    g.DrawImage(mark, new Rectangle((int)point.X, (int)point.Y, mark.Width, mark.Height), 0, 0, mark.Width, mark.Height, GraphicsUnit.Pixel, attributes);
                }
                watermarkedImage = Save(image, quality);
            }
        }

        #region 私有方法

        /// <summary>
        /// Copying into a new Bitmap gives a drawable image that no longer depends on the stream,
        /// so the decoded source can be disposed at once. The stream is rewound so the caller can
        /// reuse it.
        /// </summary>
        private static Image LoadImage(Stream imageStream)
        {
            if (imageStream.CanSeek)
                imageStream.Position = 0;
            Image source = Image.FromStream(imageStream);
            Bitmap bitmap = new Bitmap(source);
            source.Dispose();
            if (imageStream.CanSeek)
                imageStream.Position = 0;
            return bitmap;
        }

        private static int AlphaOf(int alpha)
        {
            // Converts a percentage to 0-255 with clamping: 40 gives 40*255/100 = 102, and 150
            // gives 382, which is cut to 255.
            return Math.Max(0, Math.Min(255, alpha * 255 / 100));
        }

        private static PointF Locate(int position, int width, int height, float markWidth, float markHeight)
        {
            // Positions are clamped to 1-9, so 0 or a negative number means top-left and anything
            // above 9 means bottom-right.
            int index = Math.Max(1, Math.Min(9, position)) - 1;
            // The column (index % 3) and row (index / 3) take none, half or all of the free space.
            // Position 5 on 800x600 with a 200x100 mark gives index 4 and a point of (300, 250),
            // which centres the mark.
            float x = (width - markWidth) * (index % 3) / 2f;
            float y = (height - markHeight) * (index / 3) / 2f;
            // A mark larger than the image would get a negative offset, so it is pinned to the
            // top-left edge instead.
            return new PointF(Math.Max(0, x), Math.Max(0, y));
        }

        private static Stream Save(Image image, int quality)
        {
            MemoryStream stream = new MemoryStream();
            ImageCodecInfo jpeg = Array.Find(ImageCodecInfo.GetImageEncoders(), c => c.FormatID == ImageFormat.Jpeg.Guid);
            using (EncoderParameters parameters = new EncoderParameters(1))
            {
                // Quality is clamped to 1-100, so 0 becomes 1.
                parameters.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, Math.Max(1, Math.Min(100, quality)));
                image.Save(stream, jpeg, parameters);
            }
            // Rewound so the caller reads from the start.
            stream.Position = 0;
            return stream;
        }

        #endregion
    }
}

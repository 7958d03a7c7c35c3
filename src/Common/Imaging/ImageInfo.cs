/*
 * Reads an image's dimensions from a stream. Check rewinds a seekable stream, decodes it with GDI+
 * without validation and stores the width and height. It rewinds again so callers can read the
 * stream from the start.
 */
using System;
using System.Drawing;
using System.IO;

namespace DalroNia.Common
{
    /// <summary>
    /// 图片信息：检查流是否为图片并读取宽高
    /// </summary>
    public class ImageInfo
    {
        private readonly Stream stream;

        public ImageInfo(Stream stream)
        {
            this.stream = stream;
        }

        /// <summary>
        /// 宽度
        /// </summary>
        public int Width { get; private set; }

        /// <summary>
        /// 高度
        /// </summary>
        public int Height { get; private set; }

        /// <summary>
        /// 读取图片，不是图片时抛出异常；读完把流放回开头。是图片时返回true
        /// </summary>
        public bool Check()
        {
            if (stream.CanSeek)
                stream.Position = 0;
            // FromStream throws on data that is not an image, so Check never returns false, and
            // Width and Height stay 0 until a call succeeds.
            using (Image image = Image.FromStream(stream, false, false))
            {
                Width = image.Width;
                Height = image.Height;
            }
            if (stream.CanSeek)
                stream.Position = 0;
            return true;
        }
    }
}

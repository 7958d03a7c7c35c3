// Replacement for MiroVel.ImageMetadata (not served): reads the EXIF of an image through MetadataExtractor.
using System;
using System.IO;
using MiroVel.ImageMetadata.Exif;

namespace MiroVel.ImageMetadata
{
    /// <summary>
    /// 读取图片的 EXIF 元数据
    /// </summary>
    public static class JpegMetadataReader
    {
        /// <summary>
        /// 读取 EXIF(IFD0 与 Exif 子目录); 不是可读的图片时返回空的 Metadata
        /// </summary>
        public static Metadata ReadMetadata(Stream stream)
        {
            Metadata metadata = new Metadata();
            try
            {
                foreach (MetadataExtractor.Directory source in MetadataExtractor.ImageMetadataReader.ReadMetadata(stream))
                {
                    if (!(source is MetadataExtractor.Formats.Exif.ExifIfd0Directory) && !(source is MetadataExtractor.Formats.Exif.ExifSubIfdDirectory))
                        continue;
                    Directory dir = metadata.GetDirectory(typeof(ExifDirectory));
                    foreach (MetadataExtractor.Tag tag in source.Tags)
                    {
                        object value = ConvertValue(source.GetObject(tag.Type));
                        if (value != null)
                            dir.SetObject(tag.Type, value);
                    }
                }
            }
            catch (MetadataExtractor.ImageProcessingException)
            {
            }
            return metadata;
        }

        private static object ConvertValue(object value)
        {
            if (value is MetadataExtractor.Rational)
            {
                MetadataExtractor.Rational r = (MetadataExtractor.Rational)value;
                return new Lang.Rational(r.Numerator, r.Denominator);
            }
            if (value is MetadataExtractor.Rational[])
            {
                MetadataExtractor.Rational[] source = (MetadataExtractor.Rational[])value;
                Lang.Rational[] result = new Lang.Rational[source.Length];
                for (int i = 0; i < source.Length; i++)
                    result[i] = new Lang.Rational(source[i].Numerator, source[i].Denominator);
                return result;
            }
            if (value != null && value.GetType().Name == "StringValue")
                return value.ToString().TrimEnd('\0');
            if (value is string)
                return ((string)value).TrimEnd('\0');
            return value;
        }
    }
}

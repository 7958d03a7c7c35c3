// Replacement for MiroVel.ImageMetadata (not served): the EXIF directory (IFD0 and the Exif sub-IFD together).
using System;

namespace MiroVel.ImageMetadata.Exif
{
    /// <summary>
    /// EXIF 目录; 标签名取自 MetadataExtractor
    /// </summary>
    public class ExifDirectory : Directory
    {
        private static readonly MetadataExtractor.Directory ifd0Names = new MetadataExtractor.Formats.Exif.ExifIfd0Directory();
        private static readonly MetadataExtractor.Directory subIfdNames = new MetadataExtractor.Formats.Exif.ExifSubIfdDirectory();

        public override string GetTagName(int tagType)
        {
            if (ifd0Names.HasTagName(tagType))
                return ifd0Names.GetTagName(tagType);
            return subIfdNames.GetTagName(tagType);
        }
    }
}

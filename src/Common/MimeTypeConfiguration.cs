/*
 * Maps file extensions to MIME types through one fixed table. GetMimeType looks an extension up
 * and falls back to application/octet-stream. GetImageExtensions builds its list from the same
 * table, so a new image/ entry shows up in both.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace DalroNia.Common
{
    /// <summary>
    /// 按扩展名取文件的 MIME 类型
    /// </summary>
    public static class MimeTypeConfiguration
    {
        /// <summary>
        /// Keys keep the leading dot that Path.GetExtension returns, and the comparer ignores case,
        /// so ".JPG" matches.
        /// </summary>
        private static readonly Dictionary<string, string> mimeTypes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { ".jpg", "image/jpeg" }, { ".jpeg", "image/jpeg" }, { ".gif", "image/gif" }, { ".png", "image/png" }, { ".bmp", "image/bmp" },
            { ".txt", "text/plain" }, { ".htm", "text/html" }, { ".html", "text/html" }, { ".pdf", "application/pdf" },
            { ".doc", "application/msword" }, { ".xls", "application/vnd.ms-excel" }, { ".ppt", "application/vnd.ms-powerpoint" },
            { ".zip", "application/zip" }, { ".rar", "application/x-rar-compressed" }, { ".mp3", "audio/mpeg" }, { ".swf", "application/x-shockwave-flash" }
        };

        /// <summary>
        /// 获取文件的 MIME 类型，未知的扩展名为 application/octet-stream
        /// </summary>
        public static string GetMimeType(string fileName)
        {
            string mimeType;
            // "photo.PNG" gives ".PNG" and then image/png. "readme" has an empty extension, which
            // is not found, and null or empty names skip the lookup.
            if (!string.IsNullOrEmpty(fileName) && mimeTypes.TryGetValue(Path.GetExtension(fileName), out mimeType))
                return mimeType;
            return "application/octet-stream";
        }

        /// <summary>
        /// 图片文件的扩展名（小写，不含“.”）
        /// </summary>
        public static IList<string> GetImageExtensions()
        {
            List<string> extensions = new List<string>();
            foreach (KeyValuePair<string, string> item in mimeTypes)
            {
                // Five entries qualify: jpg, jpeg, gif, png and bmp.
                if (item.Value.StartsWith("image/"))
                    extensions.Add(item.Key.TrimStart('.'));
            }
            return extensions;
        }
    }
}

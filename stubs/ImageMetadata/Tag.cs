// Replacement for MiroVel.ImageMetadata (not served): one tag of a directory.
using System;
using System.Text;

namespace MiroVel.ImageMetadata
{
    /// <summary>
    /// 元数据标签
    /// </summary>
    public class Tag
    {
        private readonly int tagType;
        private readonly Directory directory;

        public Tag(int tagType, Directory directory)
        {
            this.tagType = tagType;
            this.directory = directory;
        }

        /// <summary>
        /// 标签类型(EXIF 标签号)
        /// </summary>
        public int GetTagType()
        {
            return tagType;
        }

        /// <summary>
        /// 标签名
        /// </summary>
        public string GetTagName()
        {
            return directory.GetTagName(tagType);
        }

        /// <summary>
        /// 标签值的文字
        /// </summary>
        public string GetDescription()
        {
            object value = directory.GetObject(tagType);
            Array array = value as Array;
            if (array == null)
                return Convert.ToString(value);
            StringBuilder sb = new StringBuilder();
            foreach (object item in array)
            {
                if (sb.Length > 0)
                    sb.Append(' ');
                sb.Append(item);
            }
            return sb.ToString();
        }
    }
}

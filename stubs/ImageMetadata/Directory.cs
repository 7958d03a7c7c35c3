// Replacement for MiroVel.ImageMetadata (not served): a directory of tag values, keyed by tag type.
using System;
using System.Collections;
using System.Collections.Generic;

namespace MiroVel.ImageMetadata
{
    /// <summary>
    /// 元数据目录: 标签类型 → 值
    /// </summary>
    public abstract class Directory
    {
        private readonly SortedDictionary<int, object> values = new SortedDictionary<int, object>();

        /// <summary>
        /// 设置标签的值
        /// </summary>
        public void SetObject(int tagType, object value)
        {
            values[tagType] = value;
        }

        /// <summary>
        /// 取标签的值, 没有时为 null
        /// </summary>
        public object GetObject(int tagType)
        {
            object value;
            return values.TryGetValue(tagType, out value) ? value : null;
        }

        /// <summary>
        /// 遍历有值的标签
        /// </summary>
        public IEnumerator GetTagIterator()
        {
            List<Tag> tags = new List<Tag>();
            foreach (int tagType in values.Keys)
                tags.Add(new Tag(tagType, this));
            return tags.GetEnumerator();
        }

        /// <summary>
        /// 标签名
        /// </summary>
        public abstract string GetTagName(int tagType);
    }
}

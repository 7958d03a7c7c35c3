/*
 * Keeps an entity's extra name/value pairs in one in-memory collection and packs them into two
 * strings for storage. The names string records each attribute's offset and length inside a single
 * concatenated values string. GetSerializerData builds that pair, and SetSerializerData parses it
 * back, replacing whatever the collection held. The typed getters fall back to a default when a
 * name is absent or its value does not parse.
 */
using System;
using System.Collections.Specialized;
using System.Text;

namespace DalroNia.Common
{
    /// <summary>
    /// 可扩展属性的实体基类：扩展属性以 PropertyNames/PropertyValues 两列保存
    /// </summary>
    [Serializable]
    public abstract class ExtendedAttributes
    {
        /// <summary>
        /// Not readonly because SetSerializerData swaps in a fresh collection on every restore.
        /// </summary>
        private NameValueCollection extendedAttributes = new NameValueCollection();

        #region 扩展属性

        /// <summary>
        /// 获取扩展属性，不存在时返回空字符串
        /// </summary>
        public string GetExtendedAttribute(string name)
        {
            string value = extendedAttributes[name];
            return value ?? string.Empty;
        }

        /// <summary>
        /// 设置扩展属性，值为空时移除
        /// </summary>
        public void SetExtendedAttribute(string name, string value)
        {
            // Storing an empty value removes the name, so GetExtendedAttribute returns the empty
            // string in both cases and empty values never reach the serialized form.
            if (string.IsNullOrEmpty(value))
                extendedAttributes.Remove(name);
            else
                extendedAttributes[name] = value;
        }

        /// <summary>
        /// 获取字符串扩展属性
        /// </summary>
        protected string GetString(string name, string defaultValue)
        {
            string value = extendedAttributes[name];
            return value ?? defaultValue;
        }

        /// <summary>
        /// 获取布尔扩展属性
        /// </summary>
        protected bool GetBool(string name, bool defaultValue)
        {
            bool result;
            // A missing name gives null, which TryParse rejects, so absent and unparsable values
            // such as "yes" both return defaultValue.
            if (bool.TryParse(extendedAttributes[name], out result))
                return result;
            return defaultValue;
        }

        #endregion

        #region 序列化

        /// <summary>
        /// 把扩展属性序列化为属性名串及属性值串
        /// </summary>
        public SerializerData GetSerializerData()
        {
            StringBuilder keys = new StringBuilder();
            StringBuilder values = new StringBuilder();
            foreach (string key in extendedAttributes.AllKeys)
            {
                string value = extendedAttributes[key];
                // Each entry is name:S:offset:length:, where the offset is the values length
                // before this append; e.g. a="xy" and b="z" give "a:S:0:2:b:S:2:1:" and "xyz".
                keys.AppendFormat("{0}:S:{1}:{2}:", key, values.Length, value.Length);
                values.Append(value);
            }

            SerializerData data = new SerializerData();
            data.Keys = keys.ToString();
            data.Values = values.ToString();
            return data;
        }

        /// <summary>
        /// 从属性名串及属性值串还原扩展属性
        /// </summary>
        public void SetSerializerData(SerializerData data)
        {
            extendedAttributes = new NameValueCollection();
            if (data == null || string.IsNullOrEmpty(data.Keys) || data.Values == null)
                return;

            string[] parts = data.Keys.Split(':');
            // Reads four fields per entry; the trailing colon leaves one empty part, which the i +
            // 3 bound ignores.
            for (int i = 0; i + 3 < parts.Length; i += 4)
            {
                int start, length;
                // Entries without the S marker or with non-numeric numbers are skipped instead of
                // failing the whole restore; the next check likewise drops ranges that fall
                // outside Values.
                if (parts[i + 1] != "S" || !int.TryParse(parts[i + 2], out start) || !int.TryParse(parts[i + 3], out length))
                    continue;
                if (start < 0 || length < 0 || start + length > data.Values.Length)
                    continue;
                extendedAttributes[parts[i]] = data.Values.Substring(start, length);
            }
        }

        #endregion
    }
}

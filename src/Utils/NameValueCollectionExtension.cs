/*
 * Typed readers for request-style name/value collections. Each method looks up one key and returns
 * the given default when the key is absent or its text cannot be converted. The generic Get<T>
 * uses Convert.ChangeType, while the int, bool and Guid versions parse directly. A key with
 * several values is read as the comma-joined string the collection returns.
 */
using System;
using System.Collections.Specialized;

namespace DalroNia.Utils
{
    /// <summary>
    /// 从NameValueCollection（QueryString、Form等）中按类型取值的扩展方法
    /// </summary>
    public static class NameValueCollectionExtension
    {
        /// <summary>
        /// 取字符串，不存在时返回默认值
        /// </summary>
        public static string GetString(this NameValueCollection collection, string key, string defaultValue)
        {
            string value = collection[key];
            // Only a missing key gives the default; an empty value such as ?q= is returned as an
            // empty string.
            return value == null ? defaultValue : value;
        }

        /// <summary>
        /// 取整数，不存在或无法转换时返回默认值
        /// </summary>
        public static int GetInt(this NameValueCollection collection, string key, int defaultValue)
        {
            int value;
            // TryParse fails on null, empty and non-integer text, such as 3.5, or 1,2 from a
            // repeated key, and the default is then used; surrounding whitespace is accepted.
            return int.TryParse(collection[key], out value) ? value : defaultValue;
        }

        /// <summary>
        /// 取布尔值，不存在或无法转换时返回默认值
        /// </summary>
        public static bool GetBool(this NameValueCollection collection, string key, bool defaultValue)
        {
            bool value;
            // Only true or false, in any letter case, parse; values such as 1 or on fall back to
            // the default.
            return bool.TryParse(collection[key], out value) ? value : defaultValue;
        }

        /// <summary>
        /// 取Guid，不存在或无法转换时返回默认值
        /// </summary>
        public static Guid GetGuid(this NameValueCollection collection, string key, Guid defaultValue)
        {
            string value = collection[key];
            // Empty counts as missing here, unlike in GetString.
            if (string.IsNullOrEmpty(value))
                return defaultValue;
            try
            {
                return new Guid(value);
            }
            catch (FormatException)
            {
                return defaultValue;
            }
        }
            /// <summary>
        /// 取指定类型的值，不存在时返回该类型的默认值
        /// </summary>
        public static T Get<T>(this NameValueCollection collection, string key)
        {
            // default(T) is null for reference types and zero or false for value types, so a
            // missing int key reads as 0.
            return Get<T>(collection, key, default(T));
        }

        /// <summary>
        /// 取指定类型的值，不存在或无法转换时返回默认值
        /// </summary>
        public static T Get<T>(this NameValueCollection collection, string key, T defaultValue)
        {
            string value = collection[key];
            // Only null returns early; an empty string still goes to ChangeType, which returns it
            // unchanged for string but fails for numeric types, giving the default.
            if (value == null)
                return defaultValue;
            try
            {
                // ChangeType uses the current culture for numbers and dates; the three conversion
                // failures below fall back to the default, while any other exception propagates.
                return (T)Convert.ChangeType(value, typeof(T));
            }
            catch (FormatException)
            {
                return defaultValue;
            }
            catch (InvalidCastException)
            {
                return defaultValue;
            }
            catch (OverflowException)
            {
                return defaultValue;
            }
        }
    }
}

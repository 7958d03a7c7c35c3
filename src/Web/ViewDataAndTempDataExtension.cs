using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.ComponentModel;

namespace DalroNia.Web
{
    /// <summary>
    /// TempDataDictionary 类的扩展类
    /// </summary>
    public static class ViewDataAndTempDataExtension
    {
        /// <summary>
        /// 尝试从 ViewData 获取一个隐性转换对象
        /// 注:当字典中指定键对应的值无法隐性转换为目标类型时Convert.ChangeType会引发错误.
        /// </summary>
        /// <typeparam name="T">强制返回类型</typeparam>
        /// <param name="viewData">数据字典</param>
        /// <param name="key">键值</param>
        /// <returns>从 ViewData 获取的一个隐性转换对象</returns>
        public static T Get<T>(this IDictionary<string, object> viewData, string key)
        {
            // default(T) for string is null. Converting from string.Empty makes a missing or null
            // entry yield "" instead.
            if (typeof(T) == typeof(string))
            {
                TypeConverter convert = TypeDescriptor.GetConverter(typeof(T));
                return viewData.Get<T>(key, (T)convert.ConvertFrom(string.Empty));
            }
            return viewData.Get<T>(key, default(T));
        }

        /// <summary>
        /// 尝试从 TempData 指定键对应的值转换为指定类型的值，如果失败则返回传入的默认值.
        /// 注：
        ///   1、支持以下类型转换直接转换后返回(int、string、datetime、double、decimal)
        ///   2、Nullable&lt;int&gt;、Nullable&lt;double&gt;、Nullable&lt;decimal&gt;、Nullable&lt;DateTime&gt;的隐性转换(null)返回null，
        ///   3、其他类型如果viewData[key]为null，则返回传入的默认类型转换为目标类型后的值，
        ///   4、引用类型无法转换时返回传入的默认值
        /// </summary>
        /// <typeparam name="T">目标类型</typeparam>
        /// <param name="viewData">viewdata 或 tempdata</param>
        /// <param name="key">键值</param>
        /// <param name="defaultValue">隐性转换失败返回的默认值</param>
        /// <returns>如果隐性转换成功则返回转换后的值，否则返回传入的默认值</returns>
        public static T Get<T>(this IDictionary<string, object> viewData, string key, T defaultValue)
        {
            // The key is confirmed first, so the TryGetValue result needs no check.
            if (viewData.ContainsKey(key))
            {
                object obj;
                viewData.TryGetValue(key, out obj);

                // A key stored with a null value is treated like a missing key. This holds for
                // Nullable T too, which then gets defaultValue.
                if (obj != null)
                {
                    // Value types, including Nullable<T>, reach the else branch, since they are
                    // neither classes nor interfaces.
                    Type type = typeof(T);
                    //解决不可为空的类型的隐性转换问题
                    if (type.IsInterface || type.IsClass)
                    {
                        // For reference types there is no conversion, only a type test. An int
                        // stored under the key yields defaultValue for T = string, not "5".
                        // Compare GetString, which uses ToString.
                        if (obj is T)
                            return (T)obj;
                    }
                    else
                    {
                        if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>))
                        {
                            // A boxed underlying value casts straight to Nullable<T>. ChangeType
                            // throws when the value cannot be converted, and then defaultValue is
                            // not returned.
                            return (T)Convert.ChangeType(obj, Nullable.GetUnderlyingType(type));
                        }
                        else if (type.IsEnum)
                        {
                            // Parses the text form, so a stored name ("Red") or number (2 becomes
                            // "2") both work. Names are case-sensitive, and an undefined name
                            // throws.
                            return (T)Enum.Parse(type, obj.ToString());
                        }
                        else
                            return (T)Convert.ChangeType(obj, type);
                    }

                }
            }

            return defaultValue;
        }

        /// <summary>
        /// 从 ViewData 字典获取指定键值的 string 隐性转换默认为空
        /// </summary>
        /// <param name="viewData">数据字典</param>
        /// <param name="key">键值</param>
        /// <param name="defaultValue">获取 null 返回该值</param>
        /// <returns></returns>
        public static string GetString(this IDictionary<string, object> viewData, string key, string defaultValue)
        {
            var result = defaultValue;
            if (viewData.ContainsKey(key))
            {
                object obj = null;
                viewData.TryGetValue(key, out obj);
                // Any non-null value is accepted through ToString, e.g. an int 5 yields "5".
                if (obj != null)
                    result = obj.ToString();
            }

            return result;
        }


        /// <summary>
        /// 从 ViewData 字典获取指定键值的 string 隐性转换默认为空
        /// </summary>
        /// <param name="viewData">数据字典</param>
        /// <param name="key">键值</param>
        /// <returns></returns>
        public static string GetString(this IDictionary<string, object> viewData, string key)
        {
            return viewData.GetString(key, string.Empty);
        }

        /// <summary>
        /// 从 ViewData 字典获取指定键值的 DateTime 隐性转换默认值
        /// </summary>
        /// <param name="viewData">数据字典</param>
        /// <param name="key">键值</param>
        /// <param name="defaultValue">隐性转换失败返回该值</param>
        /// <returns></returns>
        public static DateTime GetDateTime(this IDictionary<string, object> viewData, string key, DateTime defaultValue)
        {
            DateTime result = defaultValue;
            if (viewData.ContainsKey(key))
            {
                object obj = null;
                viewData.TryGetValue(key, out obj);
                if (obj != null)
                {
                    // The value goes through its current-culture text form. A stored DateTime
                    // loses its milliseconds, because the default ToString format omits them
                    // (12:00:00.750 comes back as 12:00:00).
                    DateTime.TryParse(obj.ToString(), out result);
                }
            }
            return result;
        }

        /// <summary>
        /// 从 ViewData 字典获取指定键值的 int 隐性转换默认值
        /// </summary>
        /// <param name="viewData">数据字典</param>
        /// <param name="key">键值</param>
        /// <param name="defaultValue">隐性转换失败返回该值</param>
        /// <returns></returns>
        public static int GetInt(this IDictionary<string, object> viewData, string key, int defaultValue)
        {
            int result = defaultValue;
            if (viewData.ContainsKey(key))
            {
                object obj = null;
                viewData.TryGetValue(key, out obj);
                if (obj != null)
                {
                    // Parses the text, so no narrowing happens. "3.5", or a long beyond int range,
                    // is not accepted as an int.
                    int.TryParse(obj.ToString(), out result);
                }
            }

            return result;
        }
        /// <summary>
        /// 从 ViewData 字典获取指定键值的 int 隐性转换默认为0
        /// </summary>
        /// <param name="viewData">数据字典</param>
        /// <param name="key">键值</param>
        /// <returns></returns>
        public static int GetInt(this IDictionary<string, object> viewData, string key)
        {
            // A missing, null or non-numeric entry leaves 0 as the base value.
            return viewData.GetInt(key, 0);
        }

        /// <summary>
        /// 从 ViewData 字典获取指定键值的 long 隐性转换默认值
        /// </summary>
        /// <param name="viewData">数据字典</param>
        /// <param name="key">键值</param>
        /// <param name="defaultValue">隐性转换失败返回该值</param>
        /// <returns></returns>
        public static long GetLong(this IDictionary<string, object> viewData, string key, long defaultValue)
        {
            long result = defaultValue;
            if (viewData.ContainsKey(key))
            {
                object obj = null;
                viewData.TryGetValue(key, out obj);
                if (obj != null)
                {
                    long.TryParse(obj.ToString(), out result);
                }
            }

            return result;
        }

        /// <summary>
        /// 从 ViewData 字典获取指定键值的 double 隐性转换默认值
        /// </summary>
        /// <param name="viewData">数据字典</param>
        /// <param name="key">键值</param>
        /// <param name="defaultValue">隐性转换失败返回该值</param>
        /// <returns></returns>
        public static double GetDouble(this IDictionary<string, object> viewData, string key, double defaultValue)
        {
            double result = defaultValue;
            if (viewData.ContainsKey(key))
            {
                object obj = null;
                viewData.TryGetValue(key, out obj);
                if (obj != null)
                {
                    // Parsing uses the current culture. A double written under one culture may not
                    // parse back under another decimal separator.
                    double.TryParse(obj.ToString(), out result);
                }
            }

            return result;
        }

        /// <summary>
        /// 从 ViewData 字典获取指定键值的 float 隐性转换默认值
        /// </summary>
        /// <param name="viewData">数据字典</param>
        /// <param name="key">键值</param>
        /// <param name="defaultValue">隐性转换失败返回该值</param>
        /// <returns></returns>
        public static float GetFloat(this IDictionary<string, object> viewData, string key, float defaultValue)
        {
            float result = defaultValue;
            if (viewData.ContainsKey(key))
            {
                object obj = null;
                viewData.TryGetValue(key, out obj);
                if (obj != null)
                {
                    float.TryParse(obj.ToString(), out result);
                }
            }

            return result;
        }

        /// <summary>
        /// 从 ViewData 字典获取指定键值的 bool 隐性转换默认值
        /// </summary>
        /// <param name="viewData">数据字典</param>
        /// <param name="key">键值</param>
        /// <param name="defaultValue">隐性转换失败返回该值</param>
        /// <returns></returns>
        public static bool GetBool(this IDictionary<string, object> viewData, string key, bool defaultValue)
        {
            bool result = defaultValue;
            if (viewData.ContainsKey(key))
            {
                object obj = null;
                viewData.TryGetValue(key, out obj);
                if (obj != null)
                {
                    // bool.TryParse accepts only "True"/"False" text, ignoring case and
                    // surrounding whitespace. A stored 1 or "yes" is not recognised.
                    bool.TryParse(obj.ToString(), out result);
                }
            }

            return result;
        }

        /// <summary>
        /// 从 ViewData 字典获取指定键值的 bool 隐性转换默认为false
        /// </summary>
        /// <param name="viewData">数据字典</param>
        /// <param name="key">键值</param>
        /// <returns></returns>
        public static bool GetBool(this IDictionary<string, object> viewData, string key)
        {
            return viewData.GetBool(key, false);
        }

    }
}

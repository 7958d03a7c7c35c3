/*
 * Reads a named request parameter, looking in route values before the query string, and can
 * convert it to a requested type, returning a default when it is absent, empty or not convertible.
 */
using System;
using System.ComponentModel;
using System.Web.Mvc;

namespace DalroNia.Web
{
    /// <summary>
    /// ControllerContext（及 ViewContext）的扩展方法
    /// </summary>
    public static class ControllerContextExtension
    {
        /// <summary>
        /// 从路由数据或QueryString中获取参数，都没有时返回null
        /// </summary>
        public static string GetParameterFromRouteDateOrQueryString(this ControllerContext controllerContext, string key)
        {
            object value;
            // A null route value counts as absent and the query string is tried; the query string
            // gives null when it lacks the key.
            if (controllerContext.RouteData != null && controllerContext.RouteData.Values.TryGetValue(key, out value) && value != null)
                return value.ToString();

            return controllerContext.HttpContext.Request.QueryString[key];
        }

        /// <summary>
        /// 从路由数据或QueryString中获取参数并转换为 T，没有或无法转换时返回 defaultValue
        /// </summary>
        public static T GetParameterFromRouteDateOrQueryString<T>(this ControllerContext controllerContext, string key, T defaultValue)
        {
            object routeValue;
            // A route value already of type T is returned without conversion; other route values
            // go through their string form.
            if (controllerContext.RouteData != null && controllerContext.RouteData.Values.TryGetValue(key, out routeValue) && routeValue is T)
                return (T)routeValue;

            string value = controllerContext.GetParameterFromRouteDateOrQueryString(key);
            if (string.IsNullOrEmpty(value))
                return defaultValue;

            try
            {
                TypeConverter converter = TypeDescriptor.GetConverter(typeof(T));
                // Conversion uses the invariant culture: key "page" with "?page=3" and T int
                // yields 3, while "page=abc" throws inside the converter and yields defaultValue.
                return (T)converter.ConvertFromInvariantString(value);
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// 从路由数据或QueryString中获取参数并转换为 T，没有或无法转换时返回 T 的默认值
        /// </summary>
        public static T GetParameterFromRouteDateOrQueryString<T>(this ControllerContext controllerContext, string key)
        {
            return controllerContext.GetParameterFromRouteDateOrQueryString(key, default(T));
        }
    }
}

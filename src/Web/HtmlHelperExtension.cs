/*
 * Adds view-side helpers to HtmlHelper. The three parameter readers pass the key straight to the
 * matching ViewContext extensions, so views read route or query values the same way the theme
 * managers do. The two Calendar overloads build a Calendar control for one month and return its
 * rendered text.
 */
using System;
using System.Collections.Generic;
using System.Web.Mvc;

namespace DalroNia.Web
{
    /// <summary>
    /// HtmlHelper扩展方法
    /// </summary>
    public static class HtmlHelperExtension
    {
        /// <summary>
        /// 从路由数据或QueryString中获取参数
        /// </summary>
        public static string GetParameterFromRouteDateOrQueryString(this HtmlHelper htmlHelper, string key)
        {
            return htmlHelper.ViewContext.GetParameterFromRouteDateOrQueryString(key);
        }

        /// <summary>
        /// 从路由数据或QueryString中获取参数
        /// </summary>
        public static int GetParameterFromRouteDateOrQueryString(this HtmlHelper htmlHelper, string key, int defaultValue)
        {
            // defaultValue is passed through unchanged; what a missing or unparsable value yields
            // is decided by the ViewContext overload.
            return htmlHelper.ViewContext.GetParameterFromRouteDateOrQueryString(key, defaultValue);
        }

        /// <summary>
        /// 从路由数据或QueryString中获取参数
        /// </summary>
        public static T GetParameterFromRouteDateOrQueryString<T>(this HtmlHelper htmlHelper, string key)
        {
            return htmlHelper.ViewContext.GetParameterFromRouteDateOrQueryString<T>(key);
        }

        /// <summary>
        /// 日历
        /// </summary>
        public static string Calendar(this HtmlHelper helper, DateTime calendarMonth, Dictionary<int, string> selectedDays, string controllerName, string actionName)
        {
            // When no name is given, the control is named "pribenixCalender". selectedDays, keyed
            // by int, and the controller and action names go to the control unchanged.
            Calendar calendar = new Calendar("pribenixCalender", calendarMonth, selectedDays, helper, controllerName, actionName);
            return calendar.ToString();
        }

        /// <summary>
        /// 日历
        /// </summary>
        public static string Calendar(this HtmlHelper helper, string name, DateTime calendarMonth, Dictionary<int, string> selectedDays, string controllerName, string actionName)
        {
            Calendar calendar = new Calendar(name, calendarMonth, selectedDays, helper, controllerName, actionName);
            return calendar.ToString();
        }
    }
}

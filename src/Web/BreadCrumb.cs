/*
 * Collects breadcrumb entries for the current request in HttpContext.Items, in the order they are
 * added, so the list starts empty on each request; outside a request there is no list and
 * additions are ignored.
 */
using System.Collections.Generic;
using System.Web;

namespace DalroNia.Web
{
    /// <summary>
    /// 面包屑导航：当前请求中依次加入的导航项（名称、链接）
    /// </summary>
    public static class BreadCrumb
    {
        private const string BreadCrumbItemsKey = "DalroNia.Web.BreadCrumb";

        /// <summary>
        /// 加入一个导航项（链接为空表示当前位置）
        /// </summary>
        public static void AddBreadCrumbItem(string name, string url)
        {
            // Duplicates are kept; nothing checks for an existing name or url.
            List<KeyValuePair<string, string>> items = Items;
            if (items != null)
                items.Add(new KeyValuePair<string, string>(name, url));
        }

        /// <summary>
        /// 当前请求的导航项
        /// </summary>
        public static List<KeyValuePair<string, string>> Items
        {
            get
            {
                HttpContext context = HttpContext.Current;
                if (context == null)
                    return null;
                List<KeyValuePair<string, string>> items = context.Items[BreadCrumbItemsKey] as List<KeyValuePair<string, string>>;
                // Created on first access and stored, so later reads in the same request share one
                // list.
                if (items == null)
                {
                    items = new List<KeyValuePair<string, string>>();
                    context.Items[BreadCrumbItemsKey] = items;
                }
                return items;
            }
        }
    }
}

/*
 * Produces URLs from the global route table for code outside controllers and views. Each call
 * builds a fresh UrlHelper around the current request.
 */
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;

namespace DalroNia.Web
{
    /// <summary>
    /// 在控制器和视图之外（模块、处理程序、页面基类）通过路由表生成地址
    /// </summary>
    public static class PRIBENIXUrlHelper
    {
        /// <summary>
        /// 获取控制器动作的地址
        /// </summary>
        public static string Action(string actionName, string controllerName, RouteValueDictionary routeValues)
        {
            return CreateUrlHelper().Action(actionName, controllerName, routeValues);
        }

        /// <summary>
        /// 获取命名路由的地址
        /// </summary>
        public static string RouteUrl(string routeName)
        {
            return RouteUrl(routeName, null);
        }

        /// <summary>
        /// 获取命名路由的地址
        /// </summary>
        public static string RouteUrl(string routeName, RouteValueDictionary routeValues)
        {
            return CreateUrlHelper().RouteUrl(routeName, routeValues);
        }

        /// <summary>
        /// 以当前请求（及其路由数据）创建 UrlHelper
        /// </summary>
        private static UrlHelper CreateUrlHelper()
        {
            // Relies on HttpContext.Current, so this must run on a request thread.
            HttpContext context = HttpContext.Current;
            RequestContext requestContext = context.Request.RequestContext;
            // Requests not routed through MVC may lack route data. An empty RouteData then
            // supplies no ambient values, so the route must be fully described by the values
            // passed in.
            if (requestContext == null || requestContext.RouteData == null)
                requestContext = new RequestContext(new HttpContextWrapper(context), new RouteData());
            return new UrlHelper(requestContext, RouteTable.Routes);
        }
    }
}

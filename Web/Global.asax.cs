/*
 * Sets the site up when the application starts and routes failures raised while serving requests.
 * Application_Start fills the route table, then replaces every registered view engine with a
 * single ThemeViewEngine, then starts the task manager. RegisterRoutes maps each content area to
 * an MVC controller, most of them twice: once with an extensionless path and once with a path
 * containing .aspx. Application_Error searches the exception chain for a PRIBENIXException and
 * hands it to GlobalEventManager; any other error is left for ASP.NET to handle.
 */
using System;
using System.Reflection;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;

using DalroNia.Common;

namespace DalroNia.Web
{
    /// <summary>
    /// 站点应用程序：启动时注册路由、视图引擎与模块
    /// </summary>
    public class Global : HttpApplication
    {
        protected void Application_Start(object sender, EventArgs e)
        {
            // Routes go into the shared RouteTable.Routes collection, which MVC and page routing
            // check for every incoming request.
            RegisterRoutes(RouteTable.Routes);

            // Clearing first removes the default engines, so views are found only through
            // ThemeViewEngine; without Clear the default engines would also take part in view
            // lookup.
            ViewEngines.Engines.Clear();
            ViewEngines.Engines.Add(new ThemeViewEngine());

            // Background tasks are started last, after routing and view lookup are configured.
            DalroNia.Tasks.TaskManager.Instance().Start();
        }

        /// <summary>
        /// SiteUrls 生成的地址（IIS7 的无扩展名形式与 IIS6 的 .aspx 形式）
        /// </summary>
        public static void RegisterRoutes(RouteCollection routes)
        {
            // Requests for .axd handlers are excluded so that they reach their HTTP handlers and
            // not a controller; this comes first because the route table uses the first route that
            // matches.
            routes.IgnoreRoute("{resource}.axd/{*pathInfo}");

            // This is a Web Forms page route: ShowExceptionMessage/{exceptionType} is served by
            // ShowExceptionMessage.aspx, with exceptionType in the page's route data.
            routes.MapPageRoute("ShowExceptionMessage", "ShowExceptionMessage/{exceptionType}", "~/ShowExceptionMessage.aspx");

            // The .aspx variant is listed before the extensionless one because u/{userDomainName}
            // would also match u/alice.aspx, taking alice.aspx as the name; this order keeps the
            // extension out of userDomainName.
            routes.MapRoute("UserDomain_Home_IIS6", "u/{userDomainName}.aspx", new { controller = "UserDomain", action = "Home" });
            routes.MapRoute("UserDomain_Home", "u/{userDomainName}", new { controller = "UserDomain", action = "Home" });

            routes.MapRoute("Manage_Home", "Manage/Default.aspx", new { controller = "Manage", action = "Home" });
            // The segment after Manage.aspx becomes the action, e.g. Manage/Manage.aspx/Users asks
            // ManageController for an action named Users; with no segment, Home is used.
            routes.MapRoute("Manage", "Manage/Manage.aspx/{action}", new { controller = "Manage", action = "Home" });

            routes.MapRoute("ClubDomain_ShowClubWithClubID_IIS6", "c/ShowClubWithClubID/{clubID}.aspx", new { controller = "ClubDomain", action = "ShowClubWithClubID" });
            routes.MapRoute("ClubDomain_ShowClubWithClubID", "c/ShowClubWithClubID/{clubID}", new { controller = "ClubDomain", action = "ShowClubWithClubID" });
            // Gallery: 用户相册 ~/u/{userDomainName}/Photo/..., 相册频道 ~/Photo/..., 相册后台管理
            routes.MapRoute("UserDomain_Photo", "u/{userDomainName}/Photo/{action}/{threadID}", new { controller = "Photo", action = "Home", threadID = UrlParameter.Optional });
            // threadID is optional, so u/alice/Photo.aspx/Show and u/alice/Photo.aspx/Show/7 both
            // reach PhotoController.
            routes.MapRoute("UserDomain_Photo_IIS6", "u/{userDomainName}/Photo.aspx/{action}/{threadID}", new { controller = "Photo", action = "Home", threadID = UrlParameter.Optional });
            routes.MapRoute("Channel_Photo", "Photo/{action}", new { controller = "ChannelPhoto", action = "Home" });
            routes.MapRoute("Channel_Photo_IIS6", "Photo.aspx/{action}", new { controller = "ChannelPhoto", action = "Home" });
            routes.MapRoute("Manage_Gallery", "Manage/Gallery.aspx/{action}", new { controller = "ManageGallery", action = "ListGalleries" });

            routes.MapRoute("ClubDomain_Home_IIS6", "c/{clubDomainName}.aspx", new { controller = "ClubDomain", action = "Home" });
            routes.MapRoute("ClubDomain_Home", "c/{clubDomainName}", new { controller = "ClubDomain", action = "Home" });
            routes.MapRoute("ManageMessage", "Manage/ManageMessage.aspx/{action}", new { controller = "ManageMessage", action = "MessageInBox" });

            // Bookmark: 用户网摘 ~/u/{userDomainName}/Bookmark/..., 网摘频道 ~/Bookmark/...（书签 ~/Bookmark/B-{bookmarkID}）, 群组网摘 ~/c/{clubDomainName}/Bookmark/..., 网摘后台管理
            routes.MapRoute("UserDomain_Bookmark", "u/{userDomainName}/Bookmark/{action}", new { controller = "Bookmark", action = "Home" });
            routes.MapRoute("UserDomain_Bookmark_IIS6", "u/{userDomainName}/Bookmark.aspx/{action}", new { controller = "Bookmark", action = "Home" });
            // The B-{bookmarkID} routes must precede Bookmark/{action}: otherwise Bookmark/B-12
            // would match the generic route with action B-12, while here it reaches ShowBookmark
            // with bookmarkID 12.
            routes.MapRoute("Channel_Bookmark_Show", "Bookmark/B-{bookmarkID}", new { controller = "ChannelBookmark", action = "ShowBookmark" });
            routes.MapRoute("Channel_Bookmark_Show_IIS6", "Bookmark.aspx/B-{bookmarkID}", new { controller = "ChannelBookmark", action = "ShowBookmark" });
            routes.MapRoute("Channel_Bookmark", "Bookmark/{action}", new { controller = "ChannelBookmark", action = "Home" });
            routes.MapRoute("Channel_Bookmark_IIS6", "Bookmark.aspx/{action}", new { controller = "ChannelBookmark", action = "Home" });
            routes.MapRoute("ClubDomain_Bookmark", "c/{clubDomainName}/Bookmark/{action}", new { controller = "ClubBookmark", action = "Home" });
            routes.MapRoute("ClubDomain_Bookmark_IIS6", "c/{clubDomainName}/Bookmark.aspx/{action}", new { controller = "ClubBookmark", action = "Home" });
            routes.MapRoute("Manage_Bookmark", "Manage/ManageBookmark.aspx/{action}", new { controller = "ManageBookmark", action = "ManageBookmarks" });

            // Blog: 群组博客 ~/c/{clubDomainName}/Blog/...
            routes.MapRoute("ClubDomain_Blog", "c/{clubDomainName}/Blog/{action}", new { controller = "ClubBlog", action = "Home" });
            routes.MapRoute("ClubDomain_Blog_IIS6", "c/{clubDomainName}/Blog.aspx/{action}", new { controller = "ClubBlog", action = "Home" });

            // MiniBlog: 用户的迷你博客 ~/u/{userDomainName}/MiniBlog/..., 迷你博客后台管理
            routes.MapRoute("UserDomain_MiniBlog", "u/{userDomainName}/MiniBlog/{action}", new { controller = "MiniBlog", action = "ListMyMiniBlogThreads" });
            routes.MapRoute("UserDomain_MiniBlog_IIS6", "u/{userDomainName}/MiniBlog.aspx/{action}", new { controller = "MiniBlog", action = "ListMyMiniBlogThreads" });
            // Each management area has its own default action, so a bare
            // Manage/ManageMiniBlog.aspx opens MiniBlogThreads, not Home.
            routes.MapRoute("Manage_MiniBlog", "Manage/ManageMiniBlog.aspx/{action}", new { controller = "ManageMiniBlog", action = "MiniBlogThreads" });

            // Event: 活动后台管理; File: 群组文件 ~/c/{clubDomainName}/File/...
            routes.MapRoute("Manage_Event", "Manage/ManageEvent.aspx/{action}", new { controller = "ManageEvent", action = "ManageEvents" });
            routes.MapRoute("ClubDomain_File", "c/{clubDomainName}/File/{action}", new { controller = "ClubFile", action = "Home" });
            routes.MapRoute("ClubDomain_File_IIS6", "c/{clubDomainName}/File.aspx/{action}", new { controller = "ClubFile", action = "Home" });

            // Blog: 博客频道 ~/Blog/...
            routes.MapRoute("Channel_Blog", "Blog/{action}", new { controller = "ChannelBlog", action = "Home" });
            routes.MapRoute("Channel_Blog_IIS6", "Blog.aspx/{action}", new { controller = "ChannelBlog", action = "Home" });
        }

        /// <summary>
        /// 请求中抛出的 PRIBENIXException 交给全局事件 PRIBENIXException（ExceptionModule 转到错误页）
        /// </summary>
        protected void Application_Error(object sender, EventArgs e)
        {
            // The exception as stored here is often wrapped by ASP.NET, for example in an
            // HttpUnhandledException, which is why the chain is searched below.
            Exception exception = Server.GetLastError();
            // Walks inward until a PRIBENIXException is found or the chain ends; for
            // HttpUnhandledException → TargetInvocationException → PRIBENIXException it stops at
            // the third, and a chain with none stops at its innermost exception.
            while (exception != null && !(exception is PRIBENIXException) && exception.InnerException != null)
                exception = exception.InnerException;

            PRIBENIXException pribenixException = exception as PRIBENIXException;
            // When no PRIBENIXException is found the error is not cleared, so ASP.NET's normal
            // error handling runs.
            if (pribenixException != null)
            {
                // Clearing the error first stops ASP.NET from producing its own error response;
                // the global event handler then decides what follows.
                Server.ClearError();
                GlobalEventManager.Instance().ExecutePRIBENIXException(pribenixException);
            }
        }
    }
}

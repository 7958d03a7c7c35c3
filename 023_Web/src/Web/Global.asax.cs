using System;
using System.Web;

namespace DalroNia.Web
{
    /// <summary>
    /// 站点应用程序：启动时注册路由、视图引擎与模块
    /// </summary>
    public class Global : HttpApplication
    {
        protected void Application_Start(object sender, EventArgs e)
        {
        }
    }
}

/*
 * Wraps Web Forms view rendering so that a view page is registered with Header just before it
 * renders.
 */
using System.IO;
using System.Web.Mvc;
using System.Web.UI;

namespace DalroNia.Web
{
    /// <summary>
    /// 主题视图：呈现视图页面前把它登记给 Header，使控制器设置的标题、样式表等写入页面的 &lt;head runat="server"&gt;
    /// </summary>
    public class ThemeWebFormView : WebFormView
    {
        public ThemeWebFormView(ControllerContext controllerContext, string viewPath, string masterPath)
            : base(controllerContext, viewPath, masterPath)
        {
        }

        protected override void RenderView(ViewContext viewContext, TextWriter writer, object instance)
        {
            Page page = instance as Page;
            // Partial views rendered as user controls are not Page instances, so they render
            // without registration.
            if (page != null)
                Header.RegisterPage(page);
            base.RenderView(viewContext, writer, instance);
        }
    }
}

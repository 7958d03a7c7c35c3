/*
 * Resolves views of platform controllers inside theme folders, and falls back to the standard Web
 * Forms lookup otherwise. GetThemeViewPath picks a pair of managers from the controller's
 * ThemeCategory. It asks the present-area manager for the selected theme name and the theme
 * manager for the file path. FindView and FindPartialView wrap that path in a ThemeWebFormView,
 * and the CreateView overrides do the same for views the base lookup finds, so views found either
 * way render through ThemeWebFormView.
 */
using System.Web.Mvc;

using DalroNia.Common;

namespace DalroNia.Web
{
    /// <summary>
    /// 主题视图引擎：PRIBENIXControllerBase 的视图名相对于主题，
    /// 由 PresentAreaThemeManager 选出主题，再由 ThemeManagerBase 在主题目录（及父主题、default）中找到视图文件
    /// </summary>
    public class ThemeViewEngine : WebFormViewEngine
    {
        public override ViewEngineResult FindView(ControllerContext controllerContext, string viewName, string masterName, bool useCache)
        {
            string viewPath = GetThemeViewPath(controllerContext, viewName);
            // A null path means this is not a theme view, for example "Index" or
            // "~/Views/Home/Index.aspx", so the ordinary location search applies.
            if (viewPath == null)
                return base.FindView(controllerContext, viewName, masterName, useCache);
            // A master name without '/' also yields null here, and the view is then created with
            // no master path.
            string masterPath = string.IsNullOrEmpty(masterName) ? null : GetThemeViewPath(controllerContext, masterName);
            return new ViewEngineResult(new ThemeWebFormView(controllerContext, viewPath, masterPath), this);
        }

        public override ViewEngineResult FindPartialView(ControllerContext controllerContext, string partialViewName, bool useCache)
        {
            string viewPath = GetThemeViewPath(controllerContext, partialViewName);
            if (viewPath == null)
                return base.FindPartialView(controllerContext, partialViewName, useCache);
            return new ViewEngineResult(new ThemeWebFormView(controllerContext, viewPath, null), this);
        }

        protected override IView CreateView(ControllerContext controllerContext, string viewPath, string masterPath)
        {
            return new ThemeWebFormView(controllerContext, viewPath, masterPath);
        }

        protected override IView CreatePartialView(ControllerContext controllerContext, string partialPath)
        {
            return new ThemeWebFormView(controllerContext, partialPath, null);
        }

        /// <summary>
        /// 主题中的视图路径；不是主题视图（控制器不是平台控制器，或视图名不带路径）时返回null
        /// </summary>
        private static string GetThemeViewPath(ControllerContext controllerContext, string viewName)
        {
            PRIBENIXControllerBase controller = controllerContext.Controller as PRIBENIXControllerBase;
            // Only names that contain '/' and are not app-relative count as theme views:
            // "Blog/List" qualifies, while "List" and "~/Blog/List" do not.
            if (controller == null || viewName.IndexOf('/') < 0 || viewName.StartsWith("~"))
                return null;

            ThemeManagerBase themeManager;
            PresentAreaThemeManager presentAreaThemeManager;
            switch (controller.ThemeCategory)
            {
                case ThemeCategories.Manage:
                    themeManager = ManageThemeManager.Instance();
                    presentAreaThemeManager = ManagePresentAreaThemeManager.Instance();
                    break;
                case ThemeCategories.UserDomain:
                    themeManager = UserDomainThemeManager.Instance();
                    presentAreaThemeManager = UserDomainPresentAreaThemeManager.Instance();
                    break;
                case ThemeCategories.ClubDomain:
                    themeManager = ClubDomainThemeManager.Instance();
                    presentAreaThemeManager = ClubPresentAreaThemeManager.Instance();
                    break;
                // Channel views use a fixed folder without consulting any theme manager, so
                // "Blog/List" becomes "~/Themes/Channel/default/Blog/List".
                case ThemeCategories.Channel:
                    // 频道不启用主题(PresentAreas 中 EnableThemes 为 0), 视图在默认主题下
                    return "~/Themes/Channel/default/" + viewName;
                // Forum and any other category return null, which leaves those controllers to the
                // base engine.
                default:
                    return null;
            }
            return themeManager.GetViewPath(presentAreaThemeManager.GetSelectedThemeName(controllerContext), viewName);
        }
    }
}

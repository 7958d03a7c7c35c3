/*
 * Base for management controllers; its constructor only selects the Manage theme category for view
 * lookup.
 */
namespace DalroNia.Web
{
    /// <summary>
    /// 后台管理控制器基类，视图位于 ~/Themes/Manages/{主题}/
    /// </summary>
    public abstract class ManageControllerBase : PRIBENIXControllerBase
    {
        protected ManageControllerBase()
        {
            ThemeCategory = ThemeCategories.Manage;
        }
    }
}

/*
 * Singleton theme manager for management pages, created lazily and reachable only through
 * Instance(). Its theme folder is the fixed path ~/Themes/Manages/.
 */
using System.Web;

namespace DalroNia.Web
{
    public class ManageThemeManager: ThemeManagerBase
    {
        ManageThemeManager()
        {
        }

        public static ManageThemeManager Instance()
        {
            if (self == null)
                self = new ManageThemeManager();

            return self;
        }

        protected override string ThemeLocation
        {
            get { return "~/Themes/Manages/"; }
        }

        static ManageThemeManager self = null;
    }
}

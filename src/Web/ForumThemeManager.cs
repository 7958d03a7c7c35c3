/*
 * Supplies one lazily created ThemeManagerBase for forum views, whose lookups start at the
 * ThemeLocation that ForumConfiguration returns. View lookup, caching and appearance scanning all
 * come from the base class.
 */
using System.Web;
using System.Web.Hosting;

using DalroNia.Caching;
using DalroNia.Forum;

namespace DalroNia.Web
{
    public class ForumThemeManager : ThemeManagerBase
    {
        private static ForumThemeManager self = null;

        private ForumThemeManager()
        { 
        }

        public static ForumThemeManager Instance()
        {
            if (self == null)
                self = new ForumThemeManager();
            return self;
        }

        protected override string ThemeLocation
        {
            get { return ForumConfiguration.Instance().ThemeLocation; }
        }
    }

}

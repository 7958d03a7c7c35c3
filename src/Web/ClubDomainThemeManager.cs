/*
 * Singleton theme manager for club domains, created lazily. Instance() builds the single object on
 * its first call through the private constructor, and ThemeLocation reads the theme folder from
 * ClubDomainConfiguration on every access.
 */
using System.Web;

using DalroNia.Configuration;
using DalroNia.Club;

namespace DalroNia.Web
{
    public class ClubDomainThemeManager : ThemeManagerBase
    {
        ClubDomainThemeManager()
        {
        }

        public static ClubDomainThemeManager Instance()
        {
            if (self == null)
                self = new ClubDomainThemeManager();

            return self;
        }

        protected override string ThemeLocation
        {
            get 
            {
                return ClubDomainConfiguration.Instance().ThemeLocation; 
            }
        }

        static ClubDomainThemeManager self = null;
    }
}

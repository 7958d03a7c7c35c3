/*
 * Exposes the user domain's theme directory through one shared instance. ThemeLocation asks
 * PresentAreas for the area with ID PresentAreaIDs.Instance().UserDomain(), which is 1, on every
 * read. It then returns that area's ThemeLocation, and this class caches nothing.
 */
using DalroNia.Common;

namespace DalroNia.Configuration
{
    /// <summary>
    /// 个人空间的配置
    /// </summary>
    public class UserDomainConfiguration
    {
        private static readonly UserDomainConfiguration _instance = new UserDomainConfiguration();

        private UserDomainConfiguration()
        {
        }

        public static UserDomainConfiguration Instance()
        {
            return _instance;
        }

        /// <summary>
        /// 个人空间主题所在目录（呈现区域中的设置）
        /// </summary>
        public string ThemeLocation
        {
            get { return PresentAreas.GetPresentArea(PresentAreaIDs.Instance().UserDomain(), true).ThemeLocation; }
        }
    }
}

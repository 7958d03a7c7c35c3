/*
 * Exposes the club-domain theme directory through a singleton; the value is read from the
 * ClubDomain presentation area on every access rather than stored.
 */
using DalroNia.Common;

namespace DalroNia.Configuration
{
    /// <summary>
    /// 群组空间的配置
    /// </summary>
    public class ClubDomainConfiguration
    {
        private static readonly ClubDomainConfiguration _instance = new ClubDomainConfiguration();

        private ClubDomainConfiguration()
        {
        }

        public static ClubDomainConfiguration Instance()
        {
            return _instance;
        }

        /// <summary>
        /// 群组空间主题所在目录（呈现区域中的设置）
        /// </summary>
        public string ThemeLocation
        {
            get { return PresentAreas.GetPresentArea(PresentAreaIDs.Instance().ClubDomain(), true).ThemeLocation; }
        }
    }
}

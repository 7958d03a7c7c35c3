/*
 * Base for controllers under a club's domain name: it selects the club theme category, loads the
 * club named in the address and builds page titles from it.
 */
using DalroNia.Club;
using DalroNia.Common;

namespace DalroNia.Web
{
    /// <summary>
    /// 群组空间控制器基类：地址中带有群组域名（clubDomainName，~/c/{clubDomainName}/...），视图位于群组空间主题中
    /// </summary>
    public abstract class ClubDomainControllerBase : PRIBENIXControllerBase
    {
        protected ClubDomainControllerBase()
        {
            ThemeCategory = ThemeCategories.ClubDomain;
        }

        /// <summary>
        /// 获取当前群组
        /// </summary>
        /// <param name="clubDomainName">群组域名</param>
        /// <exception cref="PRIBENIXException">群组不存在时抛出 ExceptionType.ItemNotExists</exception>
        protected Club.Club GetCurrentClub(string clubDomainName)
        {
            // A null result becomes an ItemNotExists exception whose message is the localized
            // pattern filled with the domain name.
            Club.Club club = Clubs.GetClub(clubDomainName, true);
            if (club == null)
                throw new PRIBENIXException(ExceptionType.ItemNotExists, string.Format(GetResourceString("Exception_Pattern_ClubNotFound"), clubDomainName));
            return club;
        }

        /// <summary>
        /// 设置页面标题（标题 - 群组名称 - 站点名称）
        /// </summary>
        /// <param name="text">标题</param>
        /// <param name="clubDomainName">群组域名</param>
        protected void SetPageTitle(string text, string clubDomainName)
        {
            // The club is looked up again on each call, so an unknown domain name throws here too;
            // the title parts are text, club name, site name.
            SetBrowserTitle(text, GetCurrentClub(clubDomainName).ClubName, Globals.SiteName);
        }
    }
}

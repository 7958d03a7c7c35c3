/*
 * Extension methods that resolve a navigation entry's link. When no explicit URL is stored,
 * certain present areas get an absolute main-site URL generated from the entry's route name; every
 * other case falls back to ResolvedNavigationUrl.
 */
using DalroNia.Common;
using DalroNia.Web;
using System.Web.Routing;

namespace DalroNia.Common
{
    /// <summary>
    /// 导航扩展
    /// </summary>
    public static class NavigationExtensions
    {
        /// <summary>
        /// 获取个人域导航链接 
        /// 如果没有 那么会生成一个路由地址
        /// </summary>
        /// <param name="userDomainName">个人域名</param>
        public static string GetUserNavigationUrl(this OwnerNavigation ownerNavigation, string userDomainName)
        {
            if (string.IsNullOrEmpty(ownerNavigation.NavigationUrl))
            {
                // Only the user and company domain areas get a generated route, and the
                // userDomainName route value places the link inside that owner's domain.
                if (ownerNavigation.PresentAreaID == PresentAreaIDs.Instance().UserDomain() || ownerNavigation.PresentAreaID == PresentAreaIDs.Instance().CompanyUserDomain())
                {
                    return Globals.GetFullUrlInMainSite(PRIBENIXUrlHelper.RouteUrl(ownerNavigation.UrlRouteName, new RouteValueDictionary() { { "userDomainName", userDomainName } }));
                }
            }

            return ownerNavigation.ResolvedNavigationUrl;
        }

        /// <summary>
        /// 获取导航链接
        /// </summary>
        public static string GetNavigationUrl(this Navigation navigation)
        {
            if (string.IsNullOrEmpty(navigation.NavigationUrl))
            {
                // Generated routes apply only to classical navigation in the channel or manage
                // areas, and they carry no route values.
                if (navigation.NavigationType == NavigationTypes.ClassicalNavigation)
                {
                    if (navigation.PresentAreaID == PresentAreaIDs.Instance().Channel() || navigation.PresentAreaID == PresentAreaIDs.Instance().Manage())
                    {
                        return Globals.GetFullUrlInMainSite(PRIBENIXUrlHelper.RouteUrl(navigation.UrlRouteName));
                    }
                }
            }

            return navigation.ResolvedNavigationUrl;
        }
    }
}

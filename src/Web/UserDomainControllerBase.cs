/*
 * Base class for personal-space controllers. It sets the theme category that ThemeViewEngine
 * reads, and offers helpers that resolve the owner from userDomainName, check ownership and build
 * page titles ending in the site name. Each owner lookup calls Users.GetUser again and throws when
 * the user is missing.
 */
using DalroNia.Common;

namespace DalroNia.Web
{
    /// <summary>
    /// 个人空间控制器基类：地址中带有个人空间域名（userDomainName），视图位于个人空间主题中
    /// </summary>
    public abstract class UserDomainControllerBase : PRIBENIXControllerBase
    {
        protected UserDomainControllerBase()
        {
            // ThemeViewEngine reads this value to choose the user-domain theme managers when it
            // resolves views.
            ThemeCategory = ThemeCategories.UserDomain;
        }

        /// <summary>
        /// 获取个人空间的主人
        /// </summary>
        /// <param name="userDomainName">个人空间域名（用户名）</param>
        /// <exception cref="PRIBENIXException">用户不存在时抛出 ExceptionType.UserSpecifiedNotFound</exception>
        protected User GetCurrentDomainUser(string userDomainName)
        {
            User domainUser = Users.GetUser(userDomainName);
            if (domainUser == null)
                throw new PRIBENIXException(ExceptionType.UserSpecifiedNotFound, string.Format(GetResourceString("Exception_Pattern_UserNotFound"), userDomainName));
            return domainUser;
        }

        /// <summary>
        /// 计数器中对象的网页浏览数加1（计数任务把队列写入数据库）
        /// </summary>
        /// <param name="counterType">计数器类型（Counter 的子类）</param>
        /// <param name="itemID">对象ID</param>
        protected void AddWebCount(System.Type counterType, int itemID)
        {
            CounterFactory.GetCounter(counterType).AddWebView(itemID);
        }

        /// <summary>
        /// 当前用户是否是个人空间的主人
        /// </summary>
        protected bool IsUserDomainOwner(string userDomainName)
        {
            // Anonymous visitors get false without a lookup. For a logged-in visitor, a missing
            // owner throws instead of returning false.
            return CurrentUser != null && CurrentUser.UserID == GetCurrentDomainUser(userDomainName).UserID;
        }

        /// <summary>
        /// 验证当前用户是否是内容的所有者，既不是所有者也不是内容管理员时抛出 ExceptionType.NoPermission
        /// </summary>
        /// <param name="ownerUserID">内容所有者的UserID</param>
        protected void ValidateItemOwner(int ownerUserID)
        {
            // Anonymous visitors always fail this check.
            if (CurrentUser == null || (CurrentUser.UserID != ownerUserID && !CurrentUser.IsContentAdministrator))
                throw new PRIBENIXException(ExceptionType.NoPermission);
        }

        /// <summary>
        /// 设置页面标题（标题 - 空间主人名称 - 站点名称）
        /// </summary>
        /// <param name="userDomainName">个人空间域名</param>
        /// <param name="text">标题</param>
        protected virtual void SetPageTitle(string userDomainName, string text)
        {
            // Uses the owner's DisplayName directly, with no fallback to UserName.
            SetBrowserTitle(text, GetCurrentDomainUser(userDomainName).DisplayName, Globals.SiteName);
        }

        /// <summary>
        /// 设置页面标题（各部分 - 站点名称）
        /// </summary>
        /// <param name="titleParts">标题的各部分</param>
        protected void SetPageTitle(string[] titleParts)
        {
            // Copies the parts and appends the site name: ["Post", "Blog"] becomes ["Post",
            // "Blog", SiteName]. An empty array leaves only the site name.
            string[] parts = new string[titleParts.Length + 1];
            titleParts.CopyTo(parts, 0);
            parts[titleParts.Length] = Globals.SiteName;
            SetBrowserTitle(parts);
        }
    }
}

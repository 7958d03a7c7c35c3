using System.Web;
using System.Web.Mvc;

using DalroNia.Utils;
using DalroNia.Forum;
using DalroNia.Common;

namespace DalroNia.Forum.Controllers
{
    /// <summary>
    /// 用户论坛的子菜单
    /// </summary>
    public enum ForumUserDomainSubMenus
    {
        /// <summary>
        /// Values are explicit and spaced apart, so member order does not change them.
        /// </summary>
        myForum = 1,
        friendForum = 10,
        siteForum = 20
    }

    /// <summary>
    /// Starting at 0 makes ForumHome the default value.
    /// </summary>
    public enum ChannelForumSubMenu
    {
        /// <summary>
        /// 频道论坛首页
        /// </summary>
        ForumHome = 0,
        /// <summary>
        /// 管理频道论坛
        /// </summary>
        ManageForum = 1,
        /// <summary>
        /// 频道论坛导航管理
        /// </summary>
        ForumNavigation = 2,
        /// <summary>
        /// 更多话题列表
        /// </summary>
        ForumTopicsRank = 3
    }

    /// <summary>
    /// detail is the default value.
    /// </summary>
    public enum BrowseMode
    {
        detail=0,
        medium=1
    }
}

using DalroNia.Common;

namespace DalroNia.Event.Controllers
{
    /// <summary>
    /// 活动个人域菜单
    /// </summary>
    public enum EventUserDomainSubMenus
    {
        /// <summary>
        ///我的活动
        /// </summary>
        myEvents = 1,
        /// <summary>
        ///好友的活动
        /// </summary>
        friendEvents = 10,
        /// <summary>
        /// 我的收藏的活动
        /// </summary>
        myFavoriteEvents = 20,
        /// <summary>
        ///站点活动
        /// </summary>
        siteEvents = 30
    }

    /// <summary>
    /// 管理菜单
    /// </summary>
    public enum ChannelEventSubMenu
    {
        /// <summary>
        /// Only Home is numbered; Search, MyEvents and Review take 2, 3 and 4, so inserting a
        /// member shifts them.
        /// </summary>
        Home = 1,
        Search,
        MyEvents,
        Review
    }

    public enum EventSubMenu
    {
        /// <summary>
        /// Values are explicit and not contiguous; keep existing numbers when adding members.
        /// </summary>
        ManageEvents = 2101,
        ManageEventPhotos = 2102,
        ManageEventPosts = 2103,
        ManageEventCategories = 2106,
        ManageEventPhotoComment = 2109
    }
}

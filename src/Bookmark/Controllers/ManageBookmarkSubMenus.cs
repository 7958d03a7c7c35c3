/*
 * Numbers the three bookmark management submenu entries, from 2701 to 2703.
 */
using DalroNia.Configuration;

namespace DalroNia.Bookmark.Controllers
{
    /// <summary>
    /// 网摘管理菜单
    /// </summary>
    public enum BookmarkSubMenus
    {
        ManageBookmarks = 2701,
        ManageBookmarkComments = 2702,
        ManageBookmarkCategories = 2703
    }
}

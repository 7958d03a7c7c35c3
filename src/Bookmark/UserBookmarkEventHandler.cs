using DalroNia.Common;

namespace DalroNia.Bookmark
{
    /// <summary>
    /// 用户书签事件处理委托
    /// </summary>
    public delegate void UserBookmarkEventHandler(UserBookmark item, GlobalEventArgs e);
}

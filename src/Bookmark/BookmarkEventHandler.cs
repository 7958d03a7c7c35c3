using DalroNia.Common;

namespace DalroNia.Bookmark
{
    /// <summary>
    /// 书签事件处理委托
    /// </summary>
    public delegate void BookmarkEventHandler(Bookmark item, GlobalEventArgs e);
}

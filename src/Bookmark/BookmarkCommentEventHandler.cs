using DalroNia.Common;

namespace DalroNia.Bookmark
{
    /// <summary>
    /// 书签评论事件处理委托
    /// </summary>
    public delegate void BookmarkCommentEventHandler(BookmarkComment item, GlobalEventArgs e);
}

using DalroNia.Common;

namespace DalroNia.Bookmark
{
    /// <summary>
    /// 书签投票事件处理委托
    /// </summary>
    public delegate void BookmarkVoteEventHandler(BookmarkVote item, GlobalEventArgs e);
}

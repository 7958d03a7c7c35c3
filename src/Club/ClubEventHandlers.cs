using DalroNia.Common;

namespace DalroNia.Club
{
    /// <summary>
    /// 群组创建/修改/删除的事件
    /// </summary>
    public delegate void ClubEventHandler(Club club, GlobalEventArgs e);

    /// <summary>
    /// 内容推荐到群组（创建/修改/删除）的事件
    /// </summary>
    public delegate void ClubApplicationCommendEventHandler(ClubApplicationCommend commend, GlobalEventArgs e);

    /// <summary>
    /// 推荐到群组的内容设置精华或置顶的事件
    /// </summary>
    public delegate void ClubApplicationCommendSpecialEventHandler(ClubApplicationCommend commend, ClubApplicationCommendSpecialEventArgs e);
}

namespace DalroNia.Club.Controllers
{
    /// <summary>
    /// Club菜单
    /// </summary>
    public enum ClubDomainMenu
    {
        /// <summary>
        /// club主页
        /// </summary>
        Home = 1,
        /// <summary>
        /// Blog
        /// </summary>
        Blog = 2,
        /// <summary>
        /// 文件
        /// </summary>
        File = 3,
        /// <summary>
        /// 书签
        /// </summary>
        Bookmark = 4,
        /// <summary>
        /// 相冊
        /// </summary>
        Gallery = 5,
        /// <summary>
        /// 论坛
        /// </summary>
        Forum = 6,
        /// <summary>
        /// 活动
        /// </summary>
        Event = 7,
        /// <summary>
        /// 告示关怀
        /// </summary>
        Placard = 8,
        /// <summary>
        /// 成员
        /// </summary>
        Member = 9,
        /// <summary>
        /// 管理
        /// </summary>
        Manage = 10,
    }
}

/*
 * Numbers the personal-space menu entries one by one, from 1 to 13.
 */
namespace DalroNia.Web
{
    /// <summary>
    /// 个人空间的菜单（频道入口）；值从1开始（UserDomainChannelRedirectHandler 只处理大于0的值）
    /// </summary>
    public enum UserDomainMenuType
    {
        Home = 1,
        Message = 2,
        Settings = 3,
        Friend = 4,
        Blog = 5,
        Gallery = 6,
        Bookmark = 7,
        FileGallery = 8,
        Reward = 9,
        Job = 10,
        Club = 11,
        MiniBlog = 12,
        Arcticle = 13
    }
}

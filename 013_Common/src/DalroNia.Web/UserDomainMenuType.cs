namespace DalroNia.Web
{
    /// <summary>
    /// 个人空间的菜单（频道入口）
    /// </summary>
    public enum UserDomainMenuType
    {
        Home = 0,
        Message = 1,
        Settings = 2,
        Friend = 3,
        Blog = 4,
        Gallery = 5,
        Bookmark = 6,
        FileGallery = 7,
        Reward = 8,
        Job = 9,
        Club = 10,
        MiniBlog = 11,
        Arcticle = 12
    }
}

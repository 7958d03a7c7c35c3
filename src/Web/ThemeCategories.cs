namespace DalroNia.Web
{
    /// <summary>
    /// 控制器的视图所属的主题类别（决定在哪个主题目录中查找视图）
    /// </summary>
    public enum ThemeCategories
    {
        /// <summary>
        /// 个人空间
        /// </summary>
        UserDomain = 0,

        /// <summary>
        /// 群组
        /// </summary>
        ClubDomain = 1,

        /// <summary>
        /// 后台管理
        /// </summary>
        Manage = 2,

        /// <summary>
        /// 论坛
        /// </summary>
        Forum = 3,

        /// <summary>
        /// 频道
        /// </summary>
        Channel = 4
    }
}

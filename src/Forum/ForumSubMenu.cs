namespace DalroNia.Forum
{
    /// <summary>
    /// No member has the value zero, so a default or unassigned ForumSubMenus matches none of the
    /// named sub-menus.
    /// </summary>
    public enum ForumSubMenus
    {
        /// <summary>
        /// 管理论坛分类
        /// </summary>
        ManageSections = 1,    

        ManageThread = 2, // 管理论坛主题帖
        ManagePost = 3, // 管理回复帖
        ManageTag = 4, // 管理标签
        ManageClubThread = 5, // 管理版块主题帖
        /// <summary>
        /// 管理论坛版块分类
        /// </summary>
        ManageForumCategories = 6,      
    }

    /// <summary>
    /// 论坛帖子的排序方式
    /// </summary>
    public enum FullTextQueryForumPostsSortBy
    {
        /// <summary>
        /// 按相关程度排序
        /// </summary>
        Relevance = 0,
        /// <summary>
        /// 按最后更新日期
        /// </summary>
        LastUpdatedDate = 1,
    }
}

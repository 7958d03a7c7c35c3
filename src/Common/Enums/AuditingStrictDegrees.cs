namespace DalroNia.Common
{
    /// <summary>
    /// 审核严格程度：站点设置的程度不低于内容所要求的程度时，内容需要审核（名称不同而含义相同者取同一值）
    /// </summary>
    public enum AuditingStrictDegrees
    {
        /// <summary>
        /// 宽松：只有创建评论需要审核
        /// </summary>
        CreateComment = 1,

        /// <summary>
        /// 一般
        /// </summary>
        Normal = 2,
        /// <summary>
        /// Middle and Normal are the same value, so a setting stored under either name behaves
        /// identically.
        /// </summary>
        Middle = 2,

        /// <summary>
        /// 按用户等级：低等级用户的内容需要审核
        /// </summary>
        UserLevel = 3,

        /// <summary>
        /// 较严格
        /// </summary>
        Stricter = 4,
        NearStrict = 4,

        /// <summary>
        /// 精华内容也需审核
        /// </summary>
        EssentialItemAuditing = 5,

        /// <summary>
        /// 最严格：总是需要审核
        /// </summary>
        Strictest = 6,
        /// <summary>
        /// AlwaysStrict is only an alias of Strictest (6).
        /// </summary>
        AlwaysStrict = 6
    }
}

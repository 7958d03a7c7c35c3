namespace DalroNia.Forum
{
    /// <summary>
    /// 论坛版块类型
    /// </summary>
    public enum ForumTypes
    {
        /// <summary>
        /// Values are explicit, so stored numbers stay stable if the members are reordered.
        /// </summary>
        Normal = 0,

        Link = 1
    }
}

namespace DalroNia.Common
{
    /// <summary>
    /// 权限的许可类型
    /// </summary>
    public enum AllowTypes
    {
        /// <summary>
        /// 未设置
        /// </summary>
        NotSet = 0,

        /// <summary>
        /// 允许
        /// </summary>
        Allowed = 1,

        /// <summary>
        /// 拒绝（合并时优先）
        /// </summary>
        Denied = 2
    }
}

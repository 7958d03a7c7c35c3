namespace DalroNia.Common
{
    /// <summary>
    /// 用户类型（名称不同而含义相同者取同一值）
    /// </summary>
    public enum UserTypes
    {
        /// <summary>
        /// 个人用户
        /// </summary>
        Person = 1,
        /// <summary>
        /// Every alias here, SystemUser included, is 1, so none can be told apart from Person at
        /// runtime.
        /// </summary>
        Normal = 1,
        NormalUser = 1,
        General = 1,
        User = 1,
        Member = 1,
        SystemUser = 1,

        /// <summary>
        /// 企业用户
        /// </summary>
        Company = 2,
        Club = 2
    }
}

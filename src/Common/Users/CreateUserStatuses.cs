namespace DalroNia.Common
{
    /// <summary>
    /// 创建用户的结果
    /// </summary>
    public enum CreateUserStatuses
    {
        /// <summary>
        /// 创建成功
        /// </summary>
        Created = 0,

        /// <summary>
        /// 用户名已存在
        /// </summary>
        DuplicateUserName = 1,

        /// <summary>
        /// 用户名或密码为空
        /// </summary>
        InvalidUserNameOrPassword = 2
    }
}

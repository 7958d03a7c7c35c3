namespace DalroNia.Common
{
    /// <summary>
    /// 登录验证结果
    /// </summary>
    public enum LoginUserStatuses
    {
        /// <summary>
        /// 成功
        /// </summary>
        Successful = 0,

        /// <summary>
        /// 用户名或密码错误
        /// </summary>
        InvalidCredentials = 1,

        /// <summary>
        /// 帐号未激活
        /// </summary>
        NotActivated = 2,

        /// <summary>
        /// 帐号被封禁
        /// </summary>
        Banned = 3
    }
}

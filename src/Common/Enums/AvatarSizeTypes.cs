namespace DalroNia.Common
{
    /// <summary>
    /// 头像尺寸
    /// </summary>
    public enum AvatarSizeTypes
    {
        /// <summary>
        /// 小头像
        /// </summary>
        Small = 1,

        /// <summary>
        /// 大头像
        /// </summary>
        Large = 2
    }
}

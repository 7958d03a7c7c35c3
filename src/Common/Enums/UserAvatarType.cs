namespace DalroNia.Common
{
    /// <summary>
    /// 头像类型
    /// </summary>
    public enum UserAvatarType
    {
        /// <summary>
        /// 图片头像
        /// </summary>
        PictureAvatar = 1
    }
}

namespace DalroNia.Common.Mail
{
    /// <summary>
    /// 邮件模板的类型
    /// </summary>
    public enum EmailType
    {
        /// <summary>
        /// 书签有新评论
        /// </summary>
        NewBookmarkCommentNotification = 1,

        /// <summary>
        /// 相册有新评论
        /// </summary>
        NewGalleryCommentNotification = 2,

        /// <summary>
        /// 邀请加入群组
        /// </summary>
        NewJoinClubInvitationNotification = 3,

        /// <summary>
        /// 迷你博客有新评论
        /// </summary>
        NewMiniBlogCommentNotification = 4
    }
}

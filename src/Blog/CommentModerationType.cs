/*
 * Lists the comment moderation modes, stored as the values 0 to 2.
 */
namespace DalroNia.Blog
{
    /// <summary>
    /// 评论审核方式
    /// </summary>
    public enum CommentModerationType
    {
        None = 0,
        Anonymous = 1,
        All = 2
    }
}

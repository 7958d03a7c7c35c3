using DalroNia.Common;

namespace DalroNia.Blog
{
    /// <summary>
    /// 日志评论事件
    /// </summary>
    public delegate void BlogPostEventHandler(BlogComment blogComment, GlobalEventArgs e);
}

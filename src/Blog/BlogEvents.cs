/*
 * Static entry points that raise blog events. Each call goes through BlogEventManager.Instance(),
 * so the first call loads the configured extension modules, then runs the handlers attached for
 * the matching event, and does nothing when no handler is attached.
 */
using DalroNia.Common;

namespace DalroNia.Blog
{
    /// <summary>
    /// 触发博客事件
    /// </summary>
    public static class BlogEvents
    {
        public static void BeforeWeblogChange(Weblog weblog, ObjectState state)
        {
            BlogEventManager.Instance().ExecuteBeforeWeblogChange(weblog, state);
        }

        public static void AfterWeblogChange(Weblog weblog, ObjectState state)
        {
            BlogEventManager.Instance().ExecuteAfterWeblogChange(weblog, state);
        }

        public static void AfterBlogThreadChange(BlogThread thread, ObjectState state)
        {
            BlogEventManager.Instance().ExecuteAfterBlogThreadChange(thread, state);
        }

        public static void AfterBlogCommentChange(BlogComment comment, ObjectState state)
        {
            BlogEventManager.Instance().ExecuteAfterBlogCommentChange(comment, state);
        }
    }
}

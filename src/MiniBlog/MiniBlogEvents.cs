/*
 * Static entry points that forward a thread or comment and its ObjectState to the matching Execute
 * method of the MiniBlogEventManager singleton, fetched anew on each call. Before methods go to
 * the ExecuteBefor methods and After methods to the ExecuteAfter methods, so callers choose the
 * timing by which one they call.
 */
using DalroNia.Common;

namespace DalroNia.MiniBlog
{
    /// <summary>
    /// 触发迷你博客事件
    /// </summary>
    public static class MiniBlogEvents
    {
        public static void BeforeMiniBlogThreadChange(MiniBlogThread thread, ObjectState state)
        {
            MiniBlogEventManager.Instance().ExecuteBeforMiniBlogThreadChange(thread, state);
        }

        public static void AfterMiniBlogThreadChange(MiniBlogThread thread, ObjectState state)
        {
            MiniBlogEventManager.Instance().ExecuteAfterMiniBlogThreadChange(thread, state);
        }

        public static void BeforeMiniBlogCommentChange(MiniBlogComment comment, ObjectState state)
        {
            MiniBlogEventManager.Instance().ExecuteBeforMiniBlogCommentChange(comment, state);
        }

        public static void AfterMiniBlogCommentChange(MiniBlogComment comment, ObjectState state)
        {
            MiniBlogEventManager.Instance().ExecuteAfterMiniBlogCommentChange(comment, state);
        }
    }
}

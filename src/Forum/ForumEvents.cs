/*
 * Static entry points for forum events: each forwards to ForumEventManager.Instance(), so the
 * first call of any of them loads the configured modules. Before and After methods choose the
 * stage by passing false or true.
 */
using DalroNia.Common;

namespace DalroNia.Forum
{
    /// <summary>
    /// 论坛事件的触发入口（交给 ForumEventManager）
    /// </summary>
    public static class ForumEvents
    {
        public static void BeforeForumSectionChange(ForumSection section, ObjectState state)
        {
            ForumEventManager.Instance().ExecuteForumSectionEvent(false, section, state);
        }

        public static void AfterForumSectionChange(ForumSection section, ObjectState state)
        {
            ForumEventManager.Instance().ExecuteForumSectionEvent(true, section, state);
        }

        public static void BeforeForumThreadChange(ForumThread thread, ObjectState state)
        {
            ForumEventManager.Instance().ExecuteForumThreadEvent(false, thread, state);
        }

        public static void AfterForumThreadChange(ForumThread thread, ObjectState state)
        {
            ForumEventManager.Instance().ExecuteForumThreadEvent(true, thread, state);
        }

        /// <summary>
        /// Uses the separate pre-before key rather than the before/after flag.
        /// </summary>
        public static void PreBeforeForumPostChange(ForumPost post, ObjectState state)
        {
            ForumEventManager.Instance().ExecutePreBeforeForumPostEvent(post, state);
        }

        public static void BeforeForumPostChange(ForumPost post, ObjectState state)
        {
            ForumEventManager.Instance().ExecuteForumPostEvent(false, post, state);
        }

        public static void AfterForumPostChange(ForumPost post, ObjectState state)
        {
            ForumEventManager.Instance().ExecuteForumPostEvent(true, post, state);
        }

        /// <summary>
        /// Takes no stage flag despite its name; there is only one point-change event.
        /// </summary>
        public static void AfterPointChangeOfForumPost(ForumPost post, ObjectState state, UserPointDirection userPointDirection)
        {
            ForumEventManager.Instance().ExecutePointChangeOfForumPostEvent(post, state, userPointDirection);
        }
    }
}
